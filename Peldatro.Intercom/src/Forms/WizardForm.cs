/*
 * Runs a tabbed wizard that adds intercoms, either picked from a network search or typed in by
 * hand, or changes the connection settings of an existing one, checking ports, device type and
 * credentials before accepting each one. Pages change only when code sets
 * wizard_tabcontrol.SelectedIndex: 0 is the start page, 1 search results, 2 connection parameters,
 * 3 replacement of the default password and 4 the result. The SelectedIndexChanged handler sets
 * captions and resets page state on every switch. A search collects device replies in a static
 * list and snapshot bitmaps in a dictionary keyed by HTTP host. Worker threads fill both under
 * their own locks, and the UI thread turns them into list tiles through the captured
 * SynchronizationContext. Chosen devices become a queue of IntercomSettings in _newSettings that
 * pages 2 to 4 walk through by _newSettingsCurIdx, and the caller reads the accepted entries from
 * NewSettings after an OK DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Intercom.Components;
using Peldatro.Intercom.Controls;
using Peldatro.Intercom.Settings;
using Peldatro.Intercom.Properties;
using XCtrls_i;
using VideoSource;
using System.Diagnostics;
using VisualComponents;
using Peldatro.BSeries;
using Peldatro.Camera;
using Peldatro.NetworkDeviceInfo;
using Peldatro.WebSourceView;
using System.Linq;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.ApplicationEnviroment;

namespace Peldatro.Intercom.Forms
{
    public partial class WizardForm : Form
    {
        /// <summary>
        /// Search length in milliseconds, passed to DeviceFinder.AsyncFind and used to reset the
        /// countdown. It is a multiple of the 1000 ms timer step, so the countdown in timeWait
        /// lands exactly on zero instead of wrapping the unsigned value.
        /// </summary>
        private const uint camSearchTimeout = 10000;
        /// <summary>
        /// Milliseconds left in the displayed countdown. search_wait_timer_Tick takes 1000 off per
        /// tick, so from 10000 it reaches 0 after ten ticks and the eleventh tick ends the search.
        /// </summary>
        private uint timeWait = camSearchTimeout;
        /// <summary>
        /// IP, Screenshot
        /// </summary>
        private Dictionary<string, Bitmap> _screenshotDict = new Dictionary<string, Bitmap>();
        /// <summary>
        /// Guards _screenshotDict, which HTTP completion callbacks fill from worker threads while
        /// the UI thread reads and clears it. Where both locks are held, lastFoundCamerasLock is
        /// always taken first.
        /// </summary>
        private object _screenshotDictLock = new object();
        /// <summary>
        /// Device replies from the current search. The list is static, so it outlives a single form
        /// and is shared by every WizardForm instance. It is cleared only when this instance starts
        /// a repeat search.
        /// </summary>
        private static List<DeviceInfo> lastFoundDeviceInfos = new List<DeviceInfo>();
        private static object lastFoundCamerasLock = new object();
        /// <summary>
        /// Serves only as a marker. StartIntercomSearch restarts it and nothing stops it, so
        /// IsRunning is true exactly when this form has searched before and its old results must be
        /// cleared.
        /// </summary>
        private Stopwatch search_sw = new Stopwatch();
        /// <summary>
        /// UI-thread context captured in the constructor. Worker callbacks post list and label
        /// updates through it.
        /// </summary>
        private SynchronizationContext _syncContext;
        /// <summary>
        /// True when the queued settings came from the search list and false for manual entry.
        /// btNext_Click uses it to choose between fetching only RTSP parameters and fetching
        /// network and RTSP parameters.
        /// </summary>
        private bool _searched = false;
        /// <summary>
        /// Set by the caller; it decides the start page, the captions, which port fields show, and
        /// whether the duplicate and name checks apply.
        /// </summary>
        private WizardRunMode _runMode;
        /// <summary>
        /// A copy of the settings passed in. It prefills the fields, and in parameter-change mode
        /// it is the entry that btNext_Click edits.
        /// </summary>
        private IntercomSettings _currentSettings;
        /// <summary>
        /// Queue of settings being worked through. Pages 2 to 4 always act on the entry at
        /// _newSettingsCurIdx.
        /// </summary>
        List<IntercomSettings> _newSettings = new List<IntercomSettings>();
        private int _newSettingsCurIdx = 0;
        /// <summary>
        /// Placeholder tile drawn in WizardForm_Load and used for any device that answered but
        /// returned no snapshot.
        /// </summary>
        Bitmap _blankScreenAuth;
        //COUNTERS
        int _addedCams = 0; //total added cams
        /// <summary>
        /// Fixed when the queue is built and not lowered by btSkip_Click, so the position caption
        /// keeps the original count.
        /// </summary>
        int _selectedTotal = 0; //total selected cams
        /// <summary>
        /// Zero-based; captions show it as _displayCurrent + 1.
        /// </summary>
        int _displayCurrent = 0;//current selected cam

        /// <summary>
        /// Set once the user types in tbName. While it is false, ipDdnsPicker_TextChanged copies
        /// the address into the name. It is reset on entering page 2, on btDefault_Click and on
        /// btSkip_Click.
        /// </summary>
        private bool tbNameEdited = false;

        /// <summary>
        /// Frees the icon handle made by Bitmap.GetHicon in WizardForm_Load; the form keeps a
        /// clone, so the original handle can go.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr handle);
        
        /// <summary>
        /// Static flag for other code to test. It is set when any wizard loads and cleared on each
        /// path that closes through CloseForm or btOk_Click.
        /// </summary>
        public static bool IsSettingsChangeInProgress
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns the live list, not a copy. CloseForm trims it before an OK result so that it
        /// holds only the entries already confirmed.
        /// </summary>
        public List<IntercomSettings> NewSettings
        {
            get { return _newSettings; }
        }

        public WizardForm(IntercomSettings curSet, WizardRunMode mode)
        {
            // The culture is set before InitializeComponent because the ComponentResourceManager
            // used there reads CurrentUICulture when it applies localized text and layout.
            Thread.CurrentThread.CurrentUICulture = 
            Thread.CurrentThread.CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            InitializeComponent();
            // Captured after InitializeComponent because creating the first WinForms control
            // installs the WindowsFormsSynchronizationContext. Current is therefore the UI context
            // here, and later posts run on the UI thread.
            _syncContext = SynchronizationContext.Current;
            _runMode = mode;
            _currentSettings = new IntercomSettings(curSet);

            // Only profile keys 0 and 1 get items, in key order, so a profile key converted with
            // Convert.ToInt32 doubles as the combo box index. ProfileKey must be "0" or "1" for
            // that index to exist.
            cbProfile.Items.AddRange(Enumerable.Range(0, 2).Select(i => BSeriesProfile.GetLocalizedNameForKey(
                i.ToString())).ToArray());
        }

        private void WizardForm_Load(object sender, EventArgs e)
        {
            // Raised here and lowered only as the form closes through CloseForm or btOk_Click.
            IsSettingsChangeInProgress = true;

            TopMost = MainSettingsForm.Instance.TopMost;
            // GetHicon makes an unmanaged handle that Icon.FromHandle does not take ownership of,
            // so the icon is cloned first and the handle is then destroyed on NT platforms.
            IntPtr hIcon = Peldatro.Intercom.Properties.Resources.SettingsNormal.GetHicon();
            this.Icon = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(hIcon).Clone();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                DestroyIcon(hIcon);
            try
            {
                // Only the form's direct children, the header and the tab control, get the new
                // font. Because Font is an ambient property, deeper controls follow it only where
                // their own Font is not set.
                foreach (Control B in Controls)
                {
                    B.Font = new Font(new FontFamily("Segoe UI"), B.Font.Size, B.Font.Style);
                }
            }
            catch (Exception ex)
            {
                // A font failure is logged, and the wizard carries on with the designer fonts.
                ExceptionManager.Publish(new Exception(ErrorMessages.FontsSetWizardFormError, ex));
            }
            // Parameter-change mode skips pages 0 and 1 and opens straight on the parameter page.
            // btBack is hidden there so the user cannot go back to a start page this mode does not
            // use.
            switch (_runMode)
            {
                case WizardRunMode.FirstRunWizard:
                    wizard_header.Caption = Messages.FirstRunWizardHeader;
                    welcome_lbl.Text = string.Format(Messages.FirstRunWizardWelcome, Application.ProductName);
                    descript_lbl.Text = Messages.FirstRunWizardDescript;
                    wizard_tabcontrol.SelectedIndex = 0;
                    btBack.Visible = true;
                    break;
                case WizardRunMode.ConnectionParamChangeWizard:
                    wizard_header.Caption = Messages.ConnectionParamChangeWizardHeader;
                    descript_lbl.Text = Messages.ConnectionParamChangeWizardDescript;
                    wizard_tabcontrol.SelectedIndex = 2;
                    btBack.Visible = false;
                    break;
                case WizardRunMode.AddIntercomWizard:
                    wizard_header.Caption = Messages.IntercomParamChangeWizardHeader;
                    welcome_lbl.Text = Messages.IntercomParamChangeWizardWelcome;
                    descript_lbl.Text = Messages.IntercomParamChangeWizardDescript;
                    wizard_tabcontrol.SelectedIndex = 0;
                    btBack.Visible = true;
                    break;
            }
            Text = wizard_header.Caption;

            // Each page gets the 4 px border drawn by Tab_Paint.
            foreach (TabPage TP in wizard_tabcontrol.TabPages)
            {
                TP.Paint += new PaintEventHandler(Tab_Paint);
            }

            // On first run only the login is preset. In the other modes every parameter field is
            // prefilled from the current settings, but the password is left empty so it must be
            // typed again.
            if (_runMode == WizardRunMode.FirstRunWizard)
            {
                tbLogin.Text = "admin";
            }
            else
            {
                ipDdnsPicker.SetItems(_currentSettings.IPorURL);
                tbDataPort.Text = _currentSettings.DataPort.ToString();
                tbRtspPort.Text = _currentSettings.RtspPort.ToString();
                tbWebPort.Text = _currentSettings.WebPort.ToString();
                tbLogin.Text = _currentSettings.Login;
                tbPass.Text = "";
                tbName.Text = _currentSettings.Name;
                cbProfile.SelectedIndex = Convert.ToInt32(_currentSettings.ProfileKey);

                // Outside first run the welcome label is hidden, so both start buttons move up 25
                // px and the description is centered in the space above btSearch. With
                // btSearch.Top at 150 and a label 40 px high, Top becomes 75 - 20 = 55.
                btSearch.Location = new Point(btSearch.Location.X, btSearch.Location.Y - 25);
                btAddCam.Location = new Point(btAddCam.Location.X, btAddCam.Location.Y - 25);
                welcome_lbl.Visible = false;
                descript_lbl.Font = add_cam_caption_lbl.Font;
                descript_lbl.Top = (btSearch.Top / 2) - (descript_lbl.Height / 2);
                // Centers the label horizontally in the form width, then shifts it 12 px right.
                descript_lbl.Left = (this.Width - descript_lbl.Width) / 2 + 12;
            }

            // The placeholder matches the image list size in UpdateImgListView: a quarter of the
            // list width wide and 0.6 of that high, so an 800 px list gives 200 x 120.
            int w = cam_listview.Width / 4;
            _blankScreenAuth = new Bitmap(w, (int)(w * 0.6));
            Size imgSize = _blankScreenAuth.Size;
            Graphics g = Graphics.FromImage(_blankScreenAuth);
            g.Clear(Color.Black);
            SolidBrush fontBrush = new SolidBrush(Color.FromArgb(142, 142, 142));
            Font f = new Font(new FontFamily("Segoe UI"), 10.5f, FontStyle.Regular);
            StringFormat sf = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
            // Two lines are centered on the bitmap: Messages.Unknown ends at the vertical middle
            // and Messages.PasswordSm starts there.
            SizeF size = g.MeasureString(Messages.Unknown, f);
            g.DrawString(Messages.Unknown, f, fontBrush, new RectangleF(
                new PointF((int)(imgSize.Width / 2 - size.Width / 2), (int)(imgSize.Height / 2 - size.Height)), size),
                sf);
            size = g.MeasureString(Messages.PasswordSm, f);
            g.DrawString(Messages.PasswordSm, f, fontBrush, new RectangleF(
                new PointF((int)(imgSize.Width / 2 - size.Width / 2), imgSize.Height / 2), size),
                sf);
            // The GDI helpers are released here. The bitmap itself stays alive because
            // _screenshotDict hands out this same instance for every host without a snapshot.
            g.Dispose();
            sf.Dispose();
            f.Dispose();
            fontBrush.Dispose();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Escape closes through CloseForm so the question about already added intercoms still
            // appears, and F1 opens the help document. In both cases the key is still passed on to
            // the base.
            if (keyData == Keys.Escape)
            {
                CloseForm();
            }

            if (keyData == Keys.F1)
            {
                FileAssoc.OpenPdfDoc(this);
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Starts an HTTP snapshot request. EndGetImage_Internal handles the reply, and
        /// TimeoutGetSnapshot_Internal aborts a request that takes too long. Login and password
        /// stay null for devices that IntercomManager does not know.
        /// </summary>
        public void BeginGetImage(string ip, ushort webPort, string login = null, string pass = null)
        {
            try
            {
                // will get image from camera
                Thread.CurrentThread.CurrentUICulture = 
                Thread.CurrentThread.CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                // The culture is set just above because this may run off the UI thread, on
                // whatever thread raised DeviceAdded.
                HttpApi.BeginGetImage(
                    EndGetImage_Internal,
                    TimeoutGetSnapshot_Internal,
                    ip, webPort, login, pass);
            }
            catch (Exception exp)
            {
                // A failure to start the request is only logged. The device then gets no tile from
                // this request.
                ExceptionManager.Publish(new Exception(string.Format(ErrorMessages.GetScreenshotError, ip), exp));
            }
        }

        /// <summary>
        /// Completion callback, running on a worker thread. The dictionary key is
        /// HttpWebRequest.Host, which holds the bare address for port 80 and "address:port"
        /// otherwise. That is the same form devicefinder_DeviceAdded builds, so tiles and found
        /// devices match by host. Only the first bitmap for a host is kept.
        /// </summary>
        private void EndGetImage_Internal(IAsyncResult asyncResult)
        {
            try
            {
                Bitmap btmp = HttpApi.EndGetImage(asyncResult, (asyncResult.AsyncState as HttpWebRequest).Host);

                lock (_screenshotDictLock)
                {
                    if (!_screenshotDict.ContainsKey((asyncResult.AsyncState as HttpWebRequest).Host))
                    {
                        _screenshotDict.Add((asyncResult.AsyncState as HttpWebRequest).Host, btmp);
                    }
                }

            }
            catch (Exception exp)
            {
                // Web failures are split by cause. A refused connection, or a request aborted by
                // the timeout callback, means the device cannot be reached, so it is dropped from
                // the found list and gets no tile. Any other web error, such as a rejected login,
                // leaves the device listed with the placeholder tile.
                WebException webExp = (exp.InnerException == null) ? null : exp.InnerException as WebException;
                if (webExp != null)
                {
                    if (webExp.Status == WebExceptionStatus.ConnectFailure ||
                        webExp.Status == WebExceptionStatus.RequestCanceled)
                    {
                        lock (lastFoundCamerasLock)
                        {
                            DeviceInfo d;
                            if (lastFoundDeviceInfos.ContainsHttpHost((asyncResult.AsyncState as HttpWebRequest).Host, out d))
                            {
                                lastFoundDeviceInfos.Remove(d);
                            }
                        }
                        return;
                    }
                    else
                    {
                        lock (_screenshotDictLock)
                        {
                            if (!_screenshotDict.ContainsKey((asyncResult.AsyncState as HttpWebRequest).Host))
                            {
                                _screenshotDict.Add((asyncResult.AsyncState as HttpWebRequest).Host, _blankScreenAuth);
                            }
                        }

                        return;
                    }
                }

                // Failures that are not web errors also give the placeholder tile, and they are
                // logged as well.
                lock (_screenshotDictLock)
                {
                    if (!_screenshotDict.ContainsKey((asyncResult.AsyncState as HttpWebRequest).Host))
                    {
                        _screenshotDict.Add((asyncResult.AsyncState as HttpWebRequest).Host, _blankScreenAuth);
                    }
                }

                ExceptionManager.Publish(new Exception("WizardForm.EndGetImage_Internal: ", exp));
            }

        }

        /// <summary>
        /// Timeout callback of the wait registered through HttpApi.BeginGetImage; state is the
        /// request. Aborting it makes EndGetImage_Internal see RequestCanceled, which removes the
        /// device from the found list.
        /// </summary>
        private void TimeoutGetSnapshot_Internal(object state, bool timedOut)
        {
            try
            {
                HttpWebRequest request = state as HttpWebRequest;
                if (timedOut)
                {
                    if (request != null)
                    {
                        //server not respond in time - break connection...
                        request.Abort();
                    }
                }
            }
            catch (Exception exp)
            {
                ExceptionManager.Publish(new Exception("WizardForm.TimeoutGetSnapshot_Internal: ", exp));
            }
        }
        #region SEARCH INTERCOM
        private void StartIntercomSearch()
        {
            try
            {
                // A running stopwatch means this form has searched before, so old replies, tiles
                // and the image list are dropped and the wait labels shown again. The list lock is
                // taken before the dictionary lock.
                if (search_sw.IsRunning)
                {
                    lock (lastFoundCamerasLock)
                    {
                        lastFoundDeviceInfos.Clear(); 
                        lock (_screenshotDictLock)
                        {
                            _screenshotDict.Clear();
                        }

                        cam_listview.LargeImageList = new ImageList();
                        cam_listview.Visible = false;

                        search_wait_lbl.Visible = true;
                        search_wait_time_lbl.Visible = true;
                    }
                }
                // Resets the countdown to the full 10000 ms and shows it before the one-second
                // timer starts ticking.
                search_sw.Restart();
                timeWait = camSearchTimeout;

                OutputSearchProgress();

                search_wait_timer.Start();
            }
            catch (Exception exp)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.FindDevicesInitError, exp));
            }

            try
            {
                // A new finder is made for each search. Replies arrive through
                // devicefinder_DeviceAdded, while the countdown runs on its own and decides when
                // results are shown.
                DeviceFinder devicefinder = new DeviceFinder();
                devicefinder.DeviceAdded += new DeviceFinder.DeviceAddedDelegate(devicefinder_DeviceAdded);
                devicefinder.endFindEvent += new Action(devicefinder_endFindEvent);
                devicefinder.AsyncFind(camSearchTimeout, devicefinder_endFindEvent);
            }
            catch (Exception exp)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.FindDevicesError, exp));
            }

        }

        private void devicefinder_DeviceAdded(BSeriesDeviceInfo deviceInfo)
        {
            try
            {
                // Replies from devices that are not intercoms are ignored and never get a tile.
                if (!BCamModels.IsIntercom(deviceInfo.DeviceType.Value))
                {
                    return;
                }

                DeviceInfo d;
                bool contains = false;
                // Uses the same key form as HttpWebRequest.Host: an address A on port 80 gives
                // "A", and on port 8080 it gives "A:8080".
                string host = deviceInfo.IPAddress + ((deviceInfo.WebPort != 80) ? ":" + deviceInfo.WebPort : "");
                lock (lastFoundCamerasLock)
                {
                    // The reply is stored only if no stored reply has the same HTTP host. A
                    // snapshot is requested either way.
                    if (contains = !lastFoundDeviceInfos.ContainsHttpHost(host, out d))
                    {
                        lastFoundDeviceInfos.Add(deviceInfo);
                    }
                }

                Components.Intercom intercom;
                // An intercom already known to IntercomManager is queried with its saved
                // credentials, so its tile can show a real picture. Other devices are tried
                // without credentials.
                if ((intercom = IntercomManager.Instance.GetByIpAndWebPort(deviceInfo.IPAddress, (ushort)deviceInfo.WebPort)) != null)
                {
                    BeginGetImage(deviceInfo.IPAddress, (ushort)deviceInfo.WebPort, intercom.Settings.Login, intercom.Settings.Pass);
                }
                else
                {
                    BeginGetImage(deviceInfo.IPAddress, (ushort)deviceInfo.WebPort);
                }
            }
            catch (Exception exp)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.FindDevicesAddDeviceError, exp));
            }
        }

        private void devicefinder_endFindEvent()
        {

        }

        /// <summary>
        /// Runs on the UI thread from the timer once the countdown is over. If there are no devices
        /// or no snapshots, the wait label changes to the no-panels message, but only while the
        /// search page is still shown.
        /// </summary>
        private void SearchAllCam_timeOut()
        {
            if (lastFoundDeviceInfos.Count == 0 || this._screenshotDict.Count == 0)
            {
                _syncContext.Post(obj =>
                {
                    if (wizard_tabcontrol.SelectedIndex == 1)
                    {
                        search_wait_lbl.Text = Messages.NoPanelsFound;
                        search_wait_time_lbl.Visible = false;
                    }
                }, null);
                return;
            }

            // Removes duplicate tiles when IsSameDevice matches two entries as one device. Only
            // screenshot entries are removed, never list entries, so the nested loops over the
            // list stay valid.
            lock (lastFoundCamerasLock)
            {
                foreach (var c1 in lastFoundDeviceInfos)
                {
                    foreach (var c2 in lastFoundDeviceInfos)
                    {
                        // When exactly one entry of a pair is on Wi-Fi, both loop orders pick the
                        // non-Wi-Fi entry, so the Wi-Fi tile stays. For a pair of the same kind,
                        // only the order with c1 earlier acts: two Wi-Fi entries lose the later
                        // one's tile, and two non-Wi-Fi entries lose the earlier one's.
                        if (!object.ReferenceEquals(c1, c2) && c1.IsSameDevice(c2) &&
                            ((c1.MainNetworkInterfaceType == ConnectionType.WiFi) != (c2.MainNetworkInterfaceType == ConnectionType.WiFi) ||
                             lastFoundDeviceInfos.IndexOf(c1) < lastFoundDeviceInfos.IndexOf(c2)))
                        {
                            lock (_screenshotDictLock)
                            {
                                DeviceInfo d = c1.MainNetworkInterfaceType == ConnectionType.WiFi ? c2 : c1;
                                // Builds the key like an HTTP host, leaving out the port when it
                                // equals the default web port.
                                string host = d.WebPort == IntercomSettings.DefaultWebPort ? d.IPAddress : string.Format("{0}:{1}", d.IPAddress, d.WebPort);
                                _screenshotDict.Remove(host);
                            }
                        }
                    }    
                }
            }

            UpdateImgListView();
        }

        private void search_wait_timer_Tick(object sender, EventArgs e)
        {
            uint timerTick = 1000;
            // Counts down in 1000 ms steps, matching the designer's 1000 ms Interval. The timer is
            // stopped before SearchAllCam_timeOut runs, so the results are built only once.
            if (timeWait > 0)
            {
                timeWait -= timerTick;
                OutputSearchProgress();
            }
            else
            {
                if (search_wait_timer.Enabled)
                {
                    search_wait_timer.Stop();
                    SearchAllCam_timeOut();
                }
            }
        }

        private void OutputSearchProgress()
        {
            // TimeSpan counts 100 ns ticks, 10000 to the millisecond, and camSearchTimeout is
            // 10000, so the product turns timeWait milliseconds into ticks: 7000 left shows
            // 00:00:07.
            search_wait_time_lbl.Text = (new TimeSpan(timeWait * camSearchTimeout)).ToString();
        }

        /// <summary>
        /// Rebuilds the tiles on the UI thread, but only when the image count differs from the
        /// snapshot count. A repeated call with no new snapshots changes nothing.
        /// </summary>
        private void UpdateImgListView()
        {
            _syncContext.Post(obj =>
            {
                try
                {
                    if (cam_listview.LargeImageList == null ||
                        cam_listview.LargeImageList.Images.Count != _screenshotDict.Count)
                    {
                        if (_runMode != WizardRunMode.FirstRunWizard)
                        {
                            wizard_header.Caption = Messages.FoundedDevices;
                        }

                        // Switches the search page from the wait labels to the list and enables
                        // the add button.
                        btAddSelectedCam.Enabled = true;
                        search_wait_lbl.Visible = false;
                        search_wait_time_lbl.Visible = false;
                        cam_listview.Visible = true;

                        ImageList img_list = new ImageList();
                        img_list.ColorDepth = ColorDepth.Depth24Bit;
                        int w = cam_listview.Width / 4;
                        // Thumbnails are a quarter of the list width wide and 0.6 of that high,
                        // the same as the placeholder, so all tiles match.
                        img_list.ImageSize = new Size(w, (int)(w * 0.6));
                        img_list.Images.Clear();
                        lock (_screenshotDictLock)
                        {
                            // Tiles are ordered by the address part of the host key using
                            // IPComparerASC. The full key, port included, becomes both the image
                            // key and the item text.
                            var groups = _screenshotDict.OrderBy(pair => pair.Key.Split(':')[0], new IPComparerASC());
                            foreach (var group in groups)
                            {
                                img_list.Images.Add(group.Key, group.Value);
                            }
                        }

                        cam_listview.LargeImageList = img_list;
                        // The tile size follows the thumbnail and replaces the 201 x 112 size set
                        // in the designer.
                        cam_listview.TileSize = img_list.ImageSize;

                        cam_listview.Items.Clear();
                        // Item i uses image i, so the item order follows the sorted image order.
                        for (int i = 0; i < img_list.Images.Count; i++)
                        {
                            cam_listview.Items.Add(img_list.Images.Keys[i], i);
                        }

                        // The first tile is selected and focused so the add button can act at
                        // once. This step expects at least one snapshot.
                        cam_listview.SelectedItems.Clear();
                        ListView.ListViewItemCollection items = cam_listview.Items;
                        cam_listview.Select();
                        items[0].Selected = true;
                        cam_listview.FocusedItem = items[0];
                        cam_listview.Visible = true;
                        cam_listview.Refresh();
                        cam_listview.Update();
                    }
                }
                catch (Exception exp)
                {
                    ExceptionManager.Publish(new Exception(ErrorMessages.UpdateDetectedIntercomListError, exp));
                }
            }, null);//обработка потока
        }

        private void Tab_Paint(object sender, PaintEventArgs e)
        {
            // A 4 px pen is centered on its path, so a rectangle inset by 2 px fills the outer 4
            // px of the page. On a 600 px wide page the vertical lines span x 0 to 4 and 596 to
            // 600.
            Rectangle rectangle = new Rectangle(2, 2, (sender as TabPage).Width - 4, (sender as TabPage).Height - 4);
            Graphics graphics = e.Graphics;
            Pen pen = new Pen(Color.FromArgb(81, 81, 81), 4);
            graphics.DrawRectangle(pen, rectangle);
            pen.Dispose();
        }

        /// <summary>
        /// Turns the chosen tiles into queued settings and opens the parameter page on the first
        /// one. A tile's text is its host key, so the part before ":" is the address. Each address
        /// takes its values from the first stored reply with that address.
        /// </summary>
        private void SelectCameras(ListView.SelectedListViewItemCollection selectedCameras)
        {
            _newSettings.Clear();

            List<string> selectedIP = new List<string>();
            foreach (ListViewItem item in selectedCameras)
            {
                string s = item.Text.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries)[0];
                selectedIP.Add(s);
            }

            lock (lastFoundCamerasLock)
            {
                foreach (var ip in selectedIP)
                {
                    foreach (var deviceInfo in lastFoundDeviceInfos)
                    {
                        if (deviceInfo.IPAddress == ip)
                        {
                            try
                            {
                                // Creates a settings object with id -1, named after its address,
                                // with ports and network values copied from the search reply.
                                IntercomSettings settings = new IntercomSettings(-1);
                                settings.Name = settings.IPorURL = deviceInfo.IPAddress;
                                settings.DataPort = (ushort)deviceInfo.DataPort;
                                settings.WebPort = (ushort)deviceInfo.WebPort;
                                // The search reply carries the network values that the network CGI
                                // gives an intercom added by hand.
                                settings.MacAddress = Peldatro.Core.HexConvert.ByteArrayToString(deviceInfo.MacAddress, "-");
                                settings.Mask = deviceInfo.Mask;
                                settings.Gate = deviceInfo.Gateway;
                                settings.PreferredDns = deviceInfo.DNS;
                                _newSettings.Add(settings);
                                break;
                            }
                            catch (Exception exp)
                            {
                                ExceptionManager.Publish(new Exception(ErrorMessages.AddCameraError, exp));
                                // A failure while building any entry abandons the whole selection
                                // and leaves the user on the search page.
                                return;
                            }
                        }
                    }
                }
            }
            // Outside parameter-change mode, intercoms that are already connected are dropped from
            // the queue and listed together in one warning. The i-- keeps the loop on the element
            // that moved into the freed slot. If none are left, the user stays on the search page.
            if (_runMode != WizardRunMode.ConnectionParamChangeWizard)
            {
                bool warning = false;
                string warnMessage = Messages.IntercomsAlreadyAdded;
                for (int i = 0; i < _newSettings.Count; i++)
                {
                    if (IntercomManager.Instance.IsConnected(_newSettings[i]))
                    {
                        warnMessage = warnMessage + "\n" + _newSettings[i].HttpHost;
                        _newSettings.Remove(_newSettings[i]);
                        warning = true;
                        i--;
                    }
                }

                if (warning)
                {
                    MsgBox.Show(this, warnMessage,
                        MsgBoxLevel.Warning, null, MessageBoxButtons.OK, null);

                    if (_newSettings.Count == 0)
                    {
                        return;
                    }
                }
            }



            try
            {
                // Counters restart for the new queue.
                _selectedTotal = _newSettings.Count;
                _displayCurrent = 0;
                _newSettingsCurIdx = 0;

                // If the first entry's host is among the found replies and ContainsSameDevice also
                // reports that reply, the picker is filled with its NetworkInterfaces; otherwise
                // it gets just the address.
                var newSettingsNext = _newSettings[_newSettingsCurIdx];
                string host = newSettingsNext.IPorURL + (newSettingsNext.WebPort != 80 ? ":" + newSettingsNext.WebPort : "");
                DeviceInfo deviceInfo;
                if (lastFoundDeviceInfos.ContainsHttpHost(host, out deviceInfo) &&
                    lastFoundDeviceInfos.ContainsSameDevice(deviceInfo))
                {
                    ipDdnsPicker.SetItems(deviceInfo.NetworkInterfaces);
                }
                else
                {
                    ipDdnsPicker.SetItems(newSettingsNext.IPorURL);
                }

                // The name starts out as the address.
                tbName.Text = _newSettings[_newSettingsCurIdx].IPorURL;
                tbDataPort.Text = _newSettings[_newSettingsCurIdx].DataPort.ToString();
                tbRtspPort.Text = _newSettings[_newSettingsCurIdx].RtspPort.ToString();
                tbWebPort.Text = _newSettings[_newSettingsCurIdx].WebPort.ToString();
                // The saved login is reused only outside first run and only when the first entry
                // has the address of the settings being edited. Otherwise "admin" is shown.
                if (_runMode != WizardRunMode.FirstRunWizard && _currentSettings != null &&
                    _newSettings[_newSettingsCurIdx].IPorURL == _currentSettings.IPorURL)
                {
                    tbLogin.Text = _newSettings[_newSettingsCurIdx].Login = _currentSettings.Login;
                }
                else
                {
                    tbLogin.Text = "admin";
                }
                tbPass.Text = "";
                // Uses the same index rule as the constructor, so the key must be "0" or "1".
                cbProfile.SelectedIndex = Convert.ToInt32(_newSettings[_newSettingsCurIdx].ProfileKey);
                wizard_tabcontrol.SelectedIndex = 2;

                // With several entries btSkip is shown, and the free width is split into fifths:
                // two on each side and one between the buttons. A 600 px page with two 120 px
                // buttons leaves 360 free, which puts btDefault at 144 and btSkip at 72*3+120 =
                // 336.
                btSkip.Visible = _newSettings.Count > 1;
                if (btSkip.Visible)
                {
                    btDefault.Left = (addcam_tab.Width - btDefault.Width - btSkip.Width)/5 * 2;
                    btSkip.Left = (addcam_tab.Width - btDefault.Width - btSkip.Width) / 5 * 3 + btDefault.Width;
                }
                else
                {
                    btDefault.Left = (addcam_tab.Width - btDefault.Width) / 2;
                }

            }
            catch (Exception exp)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.WizardFormLeaveSearchTabError, exp));
            }

        }

        /// <summary>
        /// Only handles Ctrl+A. Enter does not submit from here; tbConfirmPass_KeyUp does that for
        /// the confirmation box.
        /// </summary>
        private void ChangePassControls_KeyDown(object sender, KeyEventArgs e)
        {
            HandleCtrlAInTextBoxes(sender, e);
        }

        /// <summary>
        /// Enter in the confirmation box submits through btEnterNewPass_Click, which returns at
        /// once unless the button is enabled.
        /// </summary>
        private void tbConfirmPass_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                btEnterNewPass_Click(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Together with _confirmPassOk, this decides whether btEnterNewPass is enabled. Both flags
        /// are reset on entering page 3.
        /// </summary>
        bool _newPassOk = false;
        private void tbNewPass_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Any change to the new password clears the confirmation, so it has to be typed
                // again to match.
                tbConfirmPass.Text = "";
                // The length must be 7 to 15 characters; 15 is also the MaxLength set in the
                // designer.
                if (tbNewPass.Text.Length < 7 || tbNewPass.Text.Length > 15)
                {
                    _newPassOk = false;
                    _newPassOk = false;
                    newPassErr.Text = ErrorMessages.PasswordIsInsufficient;
                    btEnterNewPass.Enabled = false;
                    return;
                }
                // Once the length passes, UserInputValidator judges the password against the
                // entry's login. The button is enabled only if the confirmation already matches
                // too.
                if (UserInputValidator.ValidatePasswordForIntercom(tbNewPass.Text, _newSettings[_newSettingsCurIdx].Login))
                {
                    _newPassOk = true;
                    newPassErr.Text = "";
                    if (_newPassOk && _confirmPassOk)
                    {
                        btEnterNewPass.Enabled = true;
                    }
                    return;
                }
                else
                {
                    _newPassOk = false;
                    newPassErr.Text = ErrorMessages.PasswordIsInsufficient;
                    btEnterNewPass.Enabled = false;
                }
            }
            catch (Exception exp)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.PasswordChangeError, exp));
                MsgBox.Show(this, ErrorMessages.PasswordChangeError,
                    MsgBoxLevel.Error, null, MessageBoxButtons.OK, exp);
            }
        }

        private bool _confirmPassOk = false;
        /// <summary>
        /// Any difference from the new password, including an empty box, disables the button. An
        /// exact match enables it only if the new password has also passed its checks.
        /// </summary>
        private void tbConfirmPass_TextChanged(object sender, EventArgs e)
        {
            if (tbConfirmPass.Text != tbNewPass.Text)
            {
                _confirmPassOk = false;
                confirmPassErr.Text = ErrorMessages.PasswordsAreNotEqual;
                btEnterNewPass.Enabled = false;
            }
            else
            {
                _confirmPassOk = true;
                confirmPassErr.Text = "";
                if (_newPassOk & _confirmPassOk)
                {
                    btEnterNewPass.Enabled = true;
                }
            }
        }

        private void btEnterNewPass_Click(object sender, EventArgs e)
        {
            // This check is needed because Enter in the confirmation box calls this method
            // directly, bypassing the disabled button.
            if (!btEnterNewPass.Enabled)
            {
                return;
            }

            try
            {
                // On success the result page shows the added or changed host. The warning label
                // appears only if the entry's password still reads "admin".
                if (ChangePassword(tbNewPass.Text))
                {
                    if (_runMode == WizardRunMode.FirstRunWizard ||
                        _runMode == WizardRunMode.AddIntercomWizard)
                    {
                        result_lbl.Text = string.Format(Messages.SuccessfullyAdded, _newSettings[_newSettingsCurIdx].HttpHost);
                    }
                    else
                    {
                        result_lbl.Text = string.Format(Messages.ConnectionParamsSuccessfullyChanged, _newSettings[_newSettingsCurIdx].HttpHost);
                    }

                    if (_newSettings[_newSettingsCurIdx].Pass == "admin")
                    {
                        lblZenroRelWarning.Visible = true;
                    }
                    else
                    {
                        lblZenroRelWarning.Visible = false;
                    }

                    wizard_tabcontrol.SelectedIndex = 4;
                }
                else
                {
                    MsgBox.Show(this, ErrorMessages.PasswordChangeError, MsgBoxLevel.Warning, null, MessageBoxButtons.OK, null);
                }
            }
            catch (Exception exp)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.PasswordChangeError, exp));
                MsgBox.Show(this, ErrorMessages.PasswordChangeError,
                    MsgBoxLevel.Error, null, MessageBoxButtons.OK, exp);
            }
        }

        /// <summary>
        /// Replaces the device's default admin password. The entry is first set to admin/admin, the
        /// pair that leads to page 3, and serves as the current credentials, while a copy carrying
        /// the new password is the target. Write is then called on the entry. The method returns
        /// true when no exception occurs, and any failure is rethrown wrapped in
        /// PasswordChangeError.
        /// </summary>
        private bool ChangePassword(string pass)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                _newSettings[_newSettingsCurIdx].Login = "admin";
                _newSettings[_newSettingsCurIdx].Pass = "admin";
                IntercomSettings newSettings = new IntercomSettings(_newSettings[_newSettingsCurIdx]);
                newSettings.Pass = pass;
                var oldSettings = _newSettings[_newSettingsCurIdx];

                HttpApi.UpdateUser(ref oldSettings, newSettings);
                _newSettings[_newSettingsCurIdx].Write();
            }
            catch (Exception exp)
            {
                throw new Exception(ErrorMessages.PasswordChangeError, exp);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            return true;
        }

        #endregion SEARCH INTERCOM
        private void wizard_header_Close(object sender, EventArgs e)
        {
            CloseForm();
        }

        /// <summary>
        /// If intercoms have already been confirmed through btOk_Click, asks whether to keep them.
        /// Yes keeps only the first _newSettingsCurIdx entries and returns OK: after confirming one
        /// of three, the index is 1, so RemoveRange(1, 2) leaves that one. The answer arrives in a
        /// callback, and only there is the flag cleared and the form closed.
        /// </summary>
        public void CloseForm()
        {
            if (_addedCams > 0)
            {
                MsgBox.Show(this, Messages.ConnectAddedIntercoms, MsgBoxLevel.Confirmation, result =>
                {
                    if (result == DialogResult.Yes)
                    {
                        int len = _newSettingsCurIdx;
                        NewSettings.RemoveRange(len, NewSettings.Count - _newSettingsCurIdx);
                        DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        DialogResult = DialogResult.Cancel;
                    }

                    IsSettingsChangeInProgress = false;
                    Close();
                }, MessageBoxButtons.YesNo, null);
            }
            else
            {
                DialogResult = DialogResult.Cancel;
                IsSettingsChangeInProgress = false;
                Close();
            }
        }


        /// <summary>
        /// Fills every field with the IntercomSettings defaults, password included, and lets the
        /// name follow the picker again.
        /// </summary>
        private void btDefault_Click(object sender, EventArgs e)
        {
            try
            {
                ipDdnsPicker.SetItems(IntercomSettings.DefaultIp);
                tbName.Text = IntercomSettings.DefaultIp;
                tbLogin.Text = IntercomSettings.DefaultLogin;
                tbPass.Text = IntercomSettings.DefaultPass;
                tbDataPort.Text = IntercomSettings.DefaultDataPort.ToString();
                tbRtspPort.Text = IntercomSettings.DefaultRtspPort.ToString();
                tbWebPort.Text = IntercomSettings.DefaultWebPort.ToString();
                cbProfile.SelectedIndex = Int32.Parse(IntercomSettings.DefaultProfileKey);

                tbNameEdited = false;
            }
            catch (Exception exp)
            {
                ExceptionManager.Publish(exp);
            }
        }

        /// <summary>
        /// Enter in any parameter field acts like btNext; other keys get the Ctrl+A handling.
        /// </summary>
        private void ManualAddControls_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                btNext_Click(null, EventArgs.Empty);
                return;
            }
            HandleCtrlAInTextBoxes(sender, e);
        }

        /// <summary>
        /// Confirms the current entry and counts it as added. If more entries are queued, the
        /// parameter page is refilled for the next one; otherwise the wizard closes with OK and
        /// NewSettings holds the whole queue.
        /// </summary>
        private void btOk_Click(object sender, EventArgs e)
        {
            _displayCurrent++; _addedCams++;
            if (_newSettingsCurIdx < _newSettings.Count - 1)
            {
                _newSettingsCurIdx++;

                // Uses the same interface lookup as SelectCameras.
                var newSettingsNext = _newSettings[_newSettingsCurIdx];
                string host = newSettingsNext.IPorURL + (newSettingsNext.WebPort != 80 ? ":" + newSettingsNext.WebPort : "");
                DeviceInfo deviceInfo;
                if (lastFoundDeviceInfos.ContainsHttpHost(host, out deviceInfo) &&
                    lastFoundDeviceInfos.ContainsSameDevice(deviceInfo))
                {
                    ipDdnsPicker.SetItems(deviceInfo.NetworkInterfaces);
                }
                else
                {
                    ipDdnsPicker.SetItems(newSettingsNext.IPorURL);
                }

                tbDataPort.Text = _newSettings[_newSettingsCurIdx].DataPort.ToString();
                tbRtspPort.Text = _newSettings[_newSettingsCurIdx].RtspPort.ToString();
                tbWebPort.Text = _newSettings[_newSettingsCurIdx].WebPort.ToString();
                tbLogin.Text = _newSettings[_newSettingsCurIdx].Login;
                tbPass.Text = "";
                // tbName is set after SetItems, so it holds the stored name whatever the picker's
                // TextChanged handler copied in.
                tbName.Text = _newSettings[_newSettingsCurIdx].Name;
                cbProfile.SelectedIndex = Convert.ToInt32(_newSettings[_newSettingsCurIdx].ProfileKey);
                // Switching from page 4 to page 2 raises SelectedIndexChanged, which updates the
                // position caption and resets tbNameEdited.
                wizard_tabcontrol.SelectedIndex = 2;
            }
            else
            {
                DialogResult = DialogResult.OK;
                IsSettingsChangeInProgress = false;
                Close();
            }
        }

        private void wizard_tabcontrol_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With more than one entry the captions get a position suffix: _displayCurrent 1 of
            // _selectedTotal 3 gives " (2 " + Messages.Of + " 3)".
            string showCurrentSelection = "";
            if (_selectedTotal > 1)
            {
                showCurrentSelection = " ("+ (_displayCurrent + 1).ToString() + " " + Messages.Of + " "  + _selectedTotal.ToString() + ")";
            }
            switch (wizard_tabcontrol.SelectedIndex)
            {
                case 0:
                    switch (_runMode)
                    {
                        case WizardRunMode.FirstRunWizard:
                            wizard_header.Caption = Messages.FirstRunWizardHeader;
                            welcome_lbl.Text = String.Format(Messages.FirstRunWizardWelcome, Application.ProductName);
                            descript_lbl.Text = Messages.FirstRunWizardDescript;
                            break;

                        case WizardRunMode.ConnectionParamChangeWizard:
                            wizard_header.Caption = Messages.ConnectionParamChangeWizardHeader;
                            descript_lbl.Text = Messages.ConnectionParamChangeWizardDescript;
                            break;
                        case WizardRunMode.AddIntercomWizard:
                            wizard_header.Caption = Messages.IntercomParamChangeWizardHeader;
                            welcome_lbl.Text = Messages.IntercomParamChangeWizardWelcome;
                            descript_lbl.Text = Messages.IntercomParamChangeWizardDescript;
                            break;

                    }
                    break;
                case 1:
                    switch (_runMode)
                    {
                        case WizardRunMode.FirstRunWizard:
                            wizard_header.Caption = Messages.FirstRunWizardHeader;
                            break;
                        case WizardRunMode.ConnectionParamChangeWizard:
                            wizard_header.Caption = Messages.SearchAvailableDevicesHeader;
                            break;
                        case WizardRunMode.AddIntercomWizard:
                            wizard_header.Caption = Messages.IntercomParamChangeWizardHeader;
                            break;
                    }
                    break;
                // The data and RTSP port fields are shown only when changing parameters.
                // btNext_Click reads their visibility to decide whether those ports are checked.
                case 2:
                    add_cam_caption_lbl.Text = Messages.ConnectionAndAuthorizationParameters + showCurrentSelection;
                    switch (_runMode)
                    {
                        case WizardRunMode.FirstRunWizard:
                            wizard_header.Caption = Messages.FirstRunWizardHeader;
                            pDataPort.Visible = false;
                            pRtspPort.Visible = false;
                            break;
                        case WizardRunMode.ConnectionParamChangeWizard:
                            wizard_header.Caption = Messages.ConnectionParamChangeWizardHeader;
                            pDataPort.Visible = true;
                            pRtspPort.Visible = true;
                            break;
                        case WizardRunMode.AddIntercomWizard:
                            wizard_header.Caption = Messages.IntercomParamChangeWizardHeader;
                            pDataPort.Visible = false;
                            pRtspPort.Visible = false;
                            break;
                    }
                    tbNameEdited = false;
                    break;
                // Entering page 3 always clears both password boxes, their error labels and their
                // flags, so nothing typed earlier carries over.
                case 3:
                    Chg_pass_caption_lbl.Text = Messages.DefaultPasswordChanging + showCurrentSelection;
                    tbNewPass.Text = tbConfirmPass.Text = "";
                    newPassErr.Text = confirmPassErr.Text = "";
                    _newPassOk = _confirmPassOk = false;
                    btEnterNewPass.Enabled = false;
                    switch (_runMode)
                    {
                        case WizardRunMode.FirstRunWizard:
                            wizard_header.Caption = Messages.FirstRunWizardHeader;
                            break;
                        case WizardRunMode.ConnectionParamChangeWizard:
                            wizard_header.Caption = Messages.ChangePassword;
                            break;
                        case WizardRunMode.AddIntercomWizard:
                            wizard_header.Caption = Messages.IntercomParamChangeWizardHeader;
                            break;
                    }
                    break;
                case 4:
                    switch (_runMode)
                    {
                        case WizardRunMode.FirstRunWizard:
                            wizard_header.Caption = Messages.FirstRunWizardHeader;
                            break;
                        case WizardRunMode.ConnectionParamChangeWizard:
                            wizard_header.Caption = Messages.ConnectionParamChangeWizardHeader;
                            break;
                        case WizardRunMode.AddIntercomWizard:
                            wizard_header.Caption = Messages.IntercomParamChangeWizardHeader;
                            break;
                    }
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Resets the counters, shows the search page with the add button disabled, and then starts
        /// the search. Setting the page first lets SearchAllCam_timeOut's page check see page 1.
        /// </summary>
        private void btSearch_Click(object sender, EventArgs e)
        {
            _addedCams = 0;
            _selectedTotal = 0;
            _displayCurrent = 0;
            search_wait_lbl.Text = Messages.PleaseWaitDeviceSearch;
            search_wait_time_lbl.Visible = true;
            btAddSelectedCam.Enabled = false;
            wizard_tabcontrol.SelectedIndex = 1;
            StartIntercomSearch();
        }

        /// <summary>
        /// Manual entry: the queue holds one entry copied from the current settings. _searched is
        /// false, so btNext_Click fetches network parameters too, and btSkip is hidden with
        /// btDefault centered.
        /// </summary>
        private void btAddCam_Click(object sender, EventArgs e)
        {
            _searched = false;
            _selectedTotal = 1;
            _addedCams = 0;

            _newSettings.Clear();
            _newSettingsCurIdx = 0;
            if (_currentSettings != null)
            {
                _newSettings.Add(new IntercomSettings(_currentSettings));
            }
            else
            {
                _newSettings.Add(new IntercomSettings(-1));
            }
            btSkip.Visible = false;
            btDefault.Left = (addcam_tab.Width - btDefault.Width) / 2;
            ipDdnsPicker.SetItems(_newSettings[_newSettingsCurIdx].IPorURL);
            tbDataPort.Text = _newSettings[_newSettingsCurIdx].DataPort.ToString();
            tbRtspPort.Text = _newSettings[_newSettingsCurIdx].RtspPort.ToString();
            tbWebPort.Text = _newSettings[_newSettingsCurIdx].WebPort.ToString();
            tbLogin.Text = _newSettings[_newSettingsCurIdx].Login;
            tbPass.Text = "";
            tbName.Text = _newSettings[_newSettingsCurIdx].Name;
            cbProfile.SelectedIndex = Convert.ToInt32(_newSettings[_newSettingsCurIdx].ProfileKey);
            wizard_tabcontrol.SelectedIndex = 2;
        }

        /// <summary>
        /// Enter on the result page acts like the OK button.
        /// </summary>
        private void wizard_tabcontrol_KeyDown(object sender, KeyEventArgs e)
        {
            if (wizard_tabcontrol.SelectedIndex == 4 && e.KeyCode == Keys.Return)
            {
                btOk_Click(null, EventArgs.Empty);
            }
        }

        private void btBack2_Click(object sender, EventArgs e)
        {
            wizard_tabcontrol.SelectedIndex = 0;
        }

        /// <summary>
        /// Selecting a different item first deselects the old one, which raises this event with
        /// nothing selected. Disabling is therefore deferred 100 ms on a pool thread and rechecked
        /// on the UI thread, and the button is disabled only if nothing is selected by then.
        /// </summary>
        private void cam_listview_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (cam_listview.SelectedItems.Count > 0)
                btAddSelectedCam.Enabled = true;
            else
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(obj =>
                {
                    Thread.Sleep(100);
                    _syncContext.Post((obj2) =>
                    {
                        if (cam_listview.SelectedItems.Count < 1)
                        btAddSelectedCam.Enabled = false;
                    }, null);
                }), null);
            }
        }

        /// <summary>
        /// A left double-click adds the selection, just like btAddSelectedCam.
        /// </summary>
        private void cam_listview_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _searched = true;
                if (cam_listview.SelectedItems.Count > 0)
                {
                    SelectCameras(cam_listview.SelectedItems);
                }
            }
        }

        private void btAddSelectedCam_Click(object sender, EventArgs e)
        {
            _searched = true;
            if (cam_listview.SelectedItems.Count > 0)
            {
                SelectCameras(cam_listview.SelectedItems);
            }
        }

        private void btBack_Click(object sender, EventArgs e)
        {
            wizard_tabcontrol.SelectedIndex = 0;
        }

        #region Change Camera Connection Params
        private void btNext_Click(object sender, EventArgs e)
        {
            // Every field must be filled, including the data and RTSP ports that are hidden
            // outside parameter-change mode; those keep the values loaded into them.
            if (ipDdnsPicker.Text == String.Empty || tbName.Text == String.Empty || tbLogin.Text == String.Empty || tbPass.Text == String.Empty ||
                tbWebPort.Text == String.Empty || tbDataPort.Text == String.Empty || tbRtspPort.Text == String.Empty)
            {
                DialogResult = DialogResult.None;
                MsgBox.Show(this, Messages.AllParametersShouldBeFilled,
                    MsgBoxLevel.Warning, null, MessageBoxButtons.OK, null);
                return;
            }

            // In parameter-change mode the queue is still empty the first time, so it gets a copy
            // of the current settings.
            if (_newSettings.Count == 0)
                _newSettings.Add(new IntercomSettings(_currentSettings));
            try
            {
                // The host is resolved first, preferring an IPv4 address. If resolution fails, the
                // method stops here with nothing stored in the entry. DefaultIp only fills the
                // variable until resolution finishes.
                IPAddress ip = IPAddress.Parse(IntercomSettings.DefaultIp);
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    var all_ip = Dns.GetHostAddresses(ipDdnsPicker.Text);
                    ip = all_ip.FirstOrDefault(add => add.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) ?? all_ip.FirstOrDefault();
                }
                catch (Exception exp)
                {
                    MsgBox.Show(this, ErrorMessages.FalseConParamPanelIsNotAdded,
                            MsgBoxLevel.Error, null, MessageBoxButtons.OK, exp);
                    return;
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }

                //установление подключения к камере
                _newSettings[_newSettingsCurIdx].IPorURL = ipDdnsPicker.Text;
                // Field values go into the entry before any check, so a later failure leaves them
                // in place for the next attempt. UInt16.Parse throws on text that is not a number
                // or exceeds 65535, and the outer catch reports that as AddCameraError.
                _newSettings[_newSettingsCurIdx].DataPort = UInt16.Parse(tbDataPort.Text);
                _newSettings[_newSettingsCurIdx].RtspPort = UInt16.Parse(tbRtspPort.Text);
                _newSettings[_newSettingsCurIdx].WebPort = UInt16.Parse(tbWebPort.Text);
                _newSettings[_newSettingsCurIdx].Login = tbLogin.Text;
                _newSettings[_newSettingsCurIdx].Pass = tbPass.Text;
                // Math.Max maps an unselected combo box, index -1, to profile "0".
                _newSettings[_newSettingsCurIdx].ProfileKey = Math.Max(0, cbProfile.SelectedIndex).ToString();

                // In parameter-change mode only a changed name has to be unique. In the add modes
                // an intercom that is already connected is refused outright, and then the name
                // must be unique.
                if (_runMode == WizardRunMode.ConnectionParamChangeWizard)
                {
                    if (tbName.Text != _newSettings[_newSettingsCurIdx].Name &&
                        !IntercomManager.Instance.IsUniqueName(tbName.Text))
                    {
                        MsgBox.Show(this, string.Format(Messages.IntercomNameAlreadyUsed, tbName.Text, MsgBoxLevel.Warning),
                            MsgBoxLevel.Message, null, MessageBoxButtons.OK, null);
                        tbName.Text = "";
                        tbName.Focus();
                        return;
                    }
                }
                else
                {
                    if (IntercomManager.Instance.IsConnected(_newSettings[_newSettingsCurIdx]))
                    {
                        MsgBox.Show(this, string.Format(Messages.IntercomAlreadyAdded, _newSettings[_newSettingsCurIdx].HttpHost,
                            MsgBoxLevel.Warning), MsgBoxLevel.Message, null, MessageBoxButtons.OK, null);
                        return;
                    }
                    else if (!IntercomManager.Instance.IsUniqueName(tbName.Text))
                    {
                        MsgBox.Show(this, string.Format(Messages.IntercomNameAlreadyUsed, tbName.Text,
                            MsgBoxLevel.Warning), MsgBoxLevel.Message, null, MessageBoxButtons.OK, null);
                        tbName.Text = "";
                        tbName.Focus();
                        return;
                    }
                }
                _newSettings[_newSettingsCurIdx].Name = tbName.Text;

                try
                {
                    Cursor.Current = Cursors.WaitCursor;

                    // First check: the web port, tested on a worker task. The UI thread waits up
                    // to 3 s; if the task is still busy, it shows a modal ProgressBox, which the
                    // task closes on success or turns into an error message on failure.
                    ValidatePortsOptions checkPortsOpts = ValidatePortsOptions.CheckWebPort;
                    ManualResetEvent isPortsValidMRE = new ManualResetEvent(false);
                    bool isPortsValid = false;

                    bool isPortsValid_sendMessage = false;
                    ProgressBox pBox = new ProgressBox(Messages.PleaseWaitDeviceCheck, Messages.Message);

                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            // isPortsValid is assigned before the event is set, so once WaitOne
                            // returns true the UI thread reads the final value.
                            isPortsValid = Components.Intercom.IsPortsValid(_newSettings[_newSettingsCurIdx], checkPortsOpts,-1);
                            isPortsValidMRE.Set();
                            if (isPortsValid)
                            {
                                _syncContext.Post(obj => {
                                    pBox.Close();
                                }, null);
                            }
                            else
                            {
                                pBox.StopReportProgress(ErrorMessages.FalseConParam, Messages.Message);
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionManager.Publish(new Exception(string.Format(ErrorMessages.CheckAvailabilityEror, _newSettings[_newSettingsCurIdx].GetConString().HttpHost), ex));
                            pBox.StopReportProgress(ErrorMessages.FalseConParam, Messages.Message);
                            isPortsValidMRE.Set();
                            
                        }
                    });
                    if (!isPortsValidMRE.WaitOne(3000))
                    {
                        pBox.ShowDialog(this);
                        // Records that the ProgressBox path already reported the outcome, so no
                        // second warning is shown below.
                        isPortsValid_sendMessage = true;
                    }

                    if (!isPortsValid)
                    {
                        if (!isPortsValid_sendMessage)
                        {
                            MsgBox.Show(this, ErrorMessages.FalseConParam, MsgBoxLevel.Warning, null, MessageBoxButtons.OK, null);    
                        }
                        return;
                    }

                    bool driveIsConnected = false;
                    try
                    {
                        // The connection string uses the resolved address, while the request URL
                        // below uses the picker text as typed.
                        ConString cs = new ConString
                        {
                            ip = ip.ToString(),
                            login = tbLogin.Text,
                            password = tbPass.Text,
                            channel = 0,
                            port = Convert.ToUInt16(tbDataPort.Text),
                            RtspPort = Convert.ToUInt16(tbRtspPort.Text),
                            HttpPort = Convert.ToUInt16(tbWebPort.Text)
                        };

                        // Queries systeminfo_cgi with the typed credentials. The request timeout
                        // comes from NetworkTimeoutAggregator for the entry's IP.
                        string url = String.Format("http://{0}:{3}/cgi-bin/systeminfo_cgi?user={1}&pwd={2}", ipDdnsPicker.Text, tbLogin.Text, tbPass.Text, tbWebPort.Text);
                        HttpWebRequest req = HttpSource.GetWebRequest(url, cs, true, true, 100000);
                        req.Timeout = NetworkTimeoutAggregator.Default.GetRequestTimeoutByIP(_newSettings[_newSettingsCurIdx].GetIp());
                        CameraResponse response = new CameraResponse(req, cs, 0, true);

                        // The reported devicemodel, converted to its marketing alias, must be an
                        // intercom model.
                        String deviceType = response.BodyLines[(object)"devicemodel"].ToString();
                        if (!BCamModels.IsIntercom(BCamModels.ConvertDeviceModelToMarketingAlias(deviceType)))
                        {
                            MsgBox.Show(this, ErrorMessages.ThisDeviceIsNotIntercom, MsgBoxLevel.Warning, null, MessageBoxButtons.OK, null);
                            return;
                        }
                        // A zenrorel value of 1 sets driveIsConnected; a missing key leaves it
                        // false.
                        if (response.BodyLines.Contains((object)"zenrorel"))
                        {
                            driveIsConnected = (Convert.ToInt32(response.BodyLines[(object)"zenrorel"]) == 1);
                        }

                        // In the add modes the entry is filled from the device. Searched devices
                        // get only RTSP values, since their network values came from the search
                        // reply; manual entries get network and RTSP values.
                        if (_runMode != WizardRunMode.ConnectionParamChangeWizard)
                        {
                            IntercomSettings newSettings = _newSettings[_newSettingsCurIdx];
                            if (_searched)
                            {
                                HttpApi.GetRTSPParameters(ref newSettings);
                            }
                            else
                            {
                                HttpApi.GetNetworkAndRtspParameters(ref newSettings);
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        // Authentication failures anywhere in the inner exception chain get their
                        // own message; every other failure reports bad connection parameters. Both
                        // cases are logged.
                        Predicate<Exception> pr = item => item is CameraAuthException || item is CameraUnauthorizedResponseException;
                        if (exp.CheckInnerException(pr))
                            MsgBox.Show(this, ErrorMessages.FalseAuthPanelIsNotAdded, MsgBoxLevel.Warning, null, MessageBoxButtons.OK, null);
                        else
                            MsgBox.Show(this, ErrorMessages.FalseConParamPanelIsNotAdded, MsgBoxLevel.Warning, null, MessageBoxButtons.OK, null);
                        ExceptionManager.Publish(new Exception(ErrorMessages.FalseConParamPanelIsNotAdded, exp));
                        return;
                    }

                    // Second check: the data and RTSP ports, tested only for fields that are
                    // visible, which happens in parameter-change mode. In the add modes the
                    // options stay None.
                    checkPortsOpts = ValidatePortsOptions.None;
                    if (tbDataPort.Visible)
                    {
                        checkPortsOpts |= ValidatePortsOptions.CheckDataPort;
                    }
                    if (tbRtspPort.Visible)
                    {
                        checkPortsOpts |= ValidatePortsOptions.CheckRtspPort;
                    }

                    if (!Components.Intercom.IsPortsValid(_newSettings[_newSettingsCurIdx], checkPortsOpts, -1))
                    {
                        MsgBox.Show(this, ErrorMessages.FalseConParamPanelIsNotAdded,
                            MsgBoxLevel.Warning, null, MessageBoxButtons.OK, null);
                        return;
                    }

                    // A device still on admin/admin with driveIsConnected false goes to page 3 for
                    // a new password. Every other case goes straight to the result page.
                    if (!driveIsConnected &&
                        _newSettings[_newSettingsCurIdx].Login == "admin" &&
                        _newSettings[_newSettingsCurIdx].Pass == "admin")
                    {
                        wizard_tabcontrol.SelectedIndex = 3;
                    }
                    else
                    {
                        if (_runMode == WizardRunMode.FirstRunWizard ||
                            _runMode == WizardRunMode.AddIntercomWizard)
                        {
                            result_lbl.Text = string.Format(Messages.SuccessfullyAdded, _newSettings[_newSettingsCurIdx].HttpHost);
                        }
                        else
                        {
                            result_lbl.Text = string.Format(Messages.ConnectionParamsSuccessfullyChanged, _newSettings[_newSettingsCurIdx].HttpHost);
                        }

                        // On this path a password of "admin" means either driveIsConnected was
                        // true or the login was not "admin".
                        if (_newSettings[_newSettingsCurIdx].Pass == "admin")
                        {
                            lblZenroRelWarning.Visible = true;
                        }
                        else
                        {
                            lblZenroRelWarning.Visible = false;
                        }

                        wizard_tabcontrol.SelectedIndex = 4;
                    }
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }
            catch (Exception exp)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.AddCameraError, exp));
                MsgBox.Show(this, ErrorMessages.AddCameraError,
                    MsgBoxLevel.Error, null, MessageBoxButtons.OK, exp);
            }
        }

        #endregion Change Camera Connection Params
        private void btBack3_Click(object sender, EventArgs e)
        {
            wizard_tabcontrol.SelectedIndex = 2;
        }

        /// <summary>
        /// Caps names at 25 characters by cutting the text and restoring the caret. The
        /// reassignment raises TextChanged again, which then finds 25 characters and does nothing.
        /// </summary>
        private void tbName_TextChanged(object sender, EventArgs e)
        {
            const int charLimit = 25;
            if (tbName.Text.Length > charLimit)
            {
                int s = tbName.SelectionStart;
                tbName.Text = tbName.Text.Substring(0, charLimit);
                tbName.SelectionStart = s;
            }
        }

        /// <summary>
        /// Drops the current entry, and the next one slides into the same index. _newSettingsCurIdx
        /// stays put while _displayCurrent advances against the unchanged _selectedTotal. With 3
        /// queued, skipping the first shows the old second entry as number 2 of 3. When the last
        /// entry is skipped, CloseForm decides the result.
        /// </summary>
        private void btSkip_Click(object sender, EventArgs e)
        {
            tbNameEdited = false;

            _newSettings.RemoveAt(_newSettingsCurIdx);
            if (_newSettingsCurIdx < _newSettings.Count )
            {
                _displayCurrent++;
                var newSettingsNext = _newSettings[_newSettingsCurIdx];
                string host = newSettingsNext.IPorURL + (newSettingsNext.WebPort != 80 ? ":" + newSettingsNext.WebPort : "");
                DeviceInfo deviceInfo;
                if (lastFoundDeviceInfos.ContainsHttpHost(host, out deviceInfo) &&
                    lastFoundDeviceInfos.ContainsSameDevice(deviceInfo))
                {
                    ipDdnsPicker.SetItems(deviceInfo.NetworkInterfaces);
                }
                else
                {
                    ipDdnsPicker.SetItems(newSettingsNext.IPorURL);
                }

                tbDataPort.Text = _newSettings[_newSettingsCurIdx].DataPort.ToString();
                tbRtspPort.Text = _newSettings[_newSettingsCurIdx].RtspPort.ToString();
                tbWebPort.Text = _newSettings[_newSettingsCurIdx].WebPort.ToString();
                tbLogin.Text = _newSettings[_newSettingsCurIdx].Login;
                tbPass.Text = "";
                tbName.Text = _newSettings[_newSettingsCurIdx].Name;
                // The page does not change here, so SelectedIndexChanged does not run and the
                // caption is rebuilt by hand.
                string showCurrentSelection = "";
                if (_selectedTotal > 1)
                {
                    showCurrentSelection = " (" + (_displayCurrent + 1).ToString() + " " + Messages.Of + " " + _selectedTotal.ToString() + ")";
                }
                add_cam_caption_lbl.Text = Messages.ConnectionAndAuthorizationParameters + showCurrentSelection;
            }
            else
            {
                CloseForm();;
            }
        }

        /// <summary>
        /// On leaving the box, an emptied name falls back to the current address text.
        /// </summary>
        private void tbName_Leave(object sender, EventArgs e)
        {
            if (tbName.Text == "")
            {
                tbName.Text = ipDdnsPicker.Text;
            }
        }

        /// <summary>
        /// Any key released in the box, even one that changes nothing, stops the name from
        /// following the address.
        /// </summary>
        private void tbName_KeyUp(object sender, KeyEventArgs e)
        {
            tbNameEdited = true;
        }

        /// <summary>
        /// Copies the address into the name until the user has typed in tbName.
        /// </summary>
        private void ipDdnsPicker_TextChanged(object sender, EventArgs e)
        {
            if (!tbNameEdited)
            {
                tbName.Text = ipDdnsPicker.Text;  
            }
        }

        /// <summary>
        /// Selects all the text on Ctrl+A when the sender is a TextBox; other senders, such as the
        /// profile combo box, are left alone.
        /// </summary>
        private void HandleCtrlAInTextBoxes(object sender, KeyEventArgs e)
        {
            if (sender is TextBox && e.Control && e.KeyCode == Keys.A)
            {
                (sender as TextBox).SelectAll();
            }
        }
    }

}
