/*
 * Shows a borderless dialog for adjusting a camera's brightness, contrast, hue and saturation, and
 * pushes each change to the camera as an HTTP request. On load it reads the camera's current
 * options, copies them into track bars and text boxes, and binds both controls of each setting to
 * one options container. Scroll, mouse-capture and key-up events all lead to sendImgParamRequest,
 * which scales the control value by 255/100, builds the URL and hands it to a background task.
 * That task waits until 500 ms have passed since the previous send, and a newer request cancels a
 * pending older one, so rapid dragging sends only the latest value. The header doubles as the drag
 * handle.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using VideoSource;
using Peldatro.WebSourceView;
using System.Net;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using Peldatro.BSeries;
using System.Threading.Tasks;
using System.Threading;

namespace Peldatro.Intercom.Forms
{
    public partial class ImageSettingsForm : Form
    {
        /// <summary>
        /// Camera passed in by the caller; supplies current and default options and the connection
        /// details used in every request URL.
        /// </summary>
        private B900Cam camera;
        private IAMImageOptions opt;
        /// <summary>
        /// Binding source shared by each text box and track bar pair, wrapping opt.
        /// </summary>
        private IAMImageOptionsBindingContainer optContainer;
        /// <summary>
        /// Cursor offset from the form's top-left corner while the header is being dragged; null
        /// when no drag is in progress.
        /// </summary>
        private Size? _mouseGrabOffset;
        private ToolTip tt = new ToolTip();
        /// <summary>
        /// Runs on a thread-pool thread, not the UI thread, which is why isAllowRequest is read and
        /// written under theLock.
        /// </summary>
        private System.Timers.Timer timerAllowRequest;
        readonly double IntervalOfRequest = 500;
        /// <summary>
        /// Measures time since the last request was sent; the background task in
        /// sendImgParamRequest spins until it passes 500 ms, then restarts it.
        /// </summary>
        private Stopwatch send_sw;
        private bool isAllowRequest = true;
        /// <summary>
        /// Cancels the pending send task when a newer request replaces it.
        /// </summary>
        CancellationTokenSource t_ct = new CancellationTokenSource();
        /// <summary>
        /// Static, so every instance of this form shares the one lock object.
        /// </summary>
        private static readonly object theLock = new object();
        public ImageSettingsForm(B900Cam cam, bool isReadOnly)
        {
            // Culture is set before InitializeComponent so localized resources load in the
            // application's culture.
            System.Threading.Thread.CurrentThread.CurrentCulture =
               Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            System.Threading.Thread.CurrentThread.CurrentUICulture =
                Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;

            Invalidate();
            camera = cam;

            InitializeComponent();

            // Read-only mode shows the warning label and disables every control that could start a
            // request.
            if (isReadOnly)
            {
                lblZenroRelWarning.Visible = true;
                btDefaultBrightness.Enabled = btDefaultContrast.Enabled = btDefaultHue.Enabled = btDefaultSaturation.Enabled = false;
                brightness_trb.Enabled = contrast_trb.Enabled = hue_trb.Enabled = saturate_trb.Enabled = false;
                brightness_txb.ReadOnly = contrast_txb.ReadOnly = hue_txb.ReadOnly = saturate_txb.ReadOnly = true;
            }

            send_sw = new Stopwatch();
            send_sw.Start();
            this.FormBorderStyle = FormBorderStyle.None;
            // The timer only re-arms isAllowRequest; it does not send anything itself.
            timerAllowRequest = new System.Timers.Timer(IntervalOfRequest);
            timerAllowRequest.Elapsed += timerAllowRequest_Elapsed;
        }
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Escape closes the form and F1 opens the help document; the key is still passed to
            // the base handler afterwards.
            if (keyData == Keys.Escape)
            {
                this.Close();
            }
            if (keyData == Keys.F1)
            {
                Intercom.Components.FileAssoc.OpenPdfDoc(this);
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        private void ImageSettings_Load(object sender, EventArgs e)
        {
            try
            {
                // A font failure is published but does not stop loading the camera options below.
                foreach (Control ctrl in Controls)
                {
                    ctrl.Font = new Font(new FontFamily("Segoe UI"), ctrl.Font.Size, ctrl.Font.Style);
                }
            }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new Exception(
                    Intercom.ErrorMessages.FontsSetImageSettingsFormError, ex));
            }
            try
            {
                // Any failure here or in the setup below publishes the error, shows a message and
                // closes the form.
                opt = camera.GetImageOptions();
                optContainer = new IAMImageOptionsBindingContainer(opt);

                img_settings_header.Caption = Intercom.Messages.ImageSettings;
                this.Text = Intercom.Messages.ImageSettings;
                img_settings_header.MouseMove += new MouseEventHandler(this.MouseMove);
                img_settings_header.MouseDown += new MouseEventHandler(this.MouseDown);
                img_settings_header.MouseUp += new MouseEventHandler(this.MouseUp);
                img_settings_header.Close += (o, ev) =>
                {
                    CloseForm();
                };
                // Initial values are copied before bindings are added; the cast truncates any
                // fractional option value.
                brightness_trb.Value = (int)opt.Brightness;
                contrast_trb.Value = (int)opt.Contrast;
                hue_trb.Value = (int)opt.Hue;
                saturate_trb.Value = (int)opt.Saturation;
                brightness_txb.Text = opt.Brightness.ToString();
                contrast_txb.Text = opt.Contrast.ToString();
                hue_txb.Text = opt.Hue.ToString();
                saturate_txb.Text = opt.Saturation.ToString();

                tt.SetToolTip(btDefaultBrightness, Intercom.Messages.SetDefaultString);
                tt.SetToolTip(btDefaultContrast, Intercom.Messages.SetDefaultString);
                tt.SetToolTip(btDefaultHue, Intercom.Messages.SetDefaultString);
                tt.SetToolTip(btDefaultSaturation, Intercom.Messages.SetDefaultString);
                // Clicking a setting's label restores that setting's default, matched by name in
                // setDefaultValue.
                brightness_lbl.MouseClick += new MouseEventHandler(setDefaultValue);
                contrast_lbl.MouseClick += new MouseEventHandler(setDefaultValue);
                hue_lbl.MouseClick += new MouseEventHandler(setDefaultValue);
                saturate_lbl.MouseClick += new MouseEventHandler(setDefaultValue);

                // OnPropertyChanged writes each control's new value into optContainer as it
                // changes, not only on validation.
                brightness_txb.DataBindings.Add("Text", optContainer, "Brightness", false, DataSourceUpdateMode.OnPropertyChanged);
                brightness_trb.DataBindings.Add("Value", optContainer, "Brightness", false, DataSourceUpdateMode.OnPropertyChanged);
                contrast_txb.DataBindings.Add("Text", optContainer, "Contrast", false, DataSourceUpdateMode.OnPropertyChanged);
                contrast_trb.DataBindings.Add("Value", optContainer, "Contrast", false, DataSourceUpdateMode.OnPropertyChanged);
                hue_txb.DataBindings.Add("Text", optContainer, "Hue", false, DataSourceUpdateMode.OnPropertyChanged);
                hue_trb.DataBindings.Add("Value", optContainer, "Hue", false, DataSourceUpdateMode.OnPropertyChanged);
                saturate_txb.DataBindings.Add("Text", optContainer, "Saturation", false, DataSourceUpdateMode.OnPropertyChanged);
                saturate_trb.DataBindings.Add("Value", optContainer, "Saturation", false, DataSourceUpdateMode.OnPropertyChanged);

                // MouseCaptureChanged fires when a drag on the track bar ends, so the final
                // position is sent even if a Scroll send was superseded.
                brightness_trb.MouseCaptureChanged += new EventHandler(this.sendImgParamRequest);
                contrast_trb.MouseCaptureChanged += new EventHandler(this.sendImgParamRequest);
                hue_trb.MouseCaptureChanged += new EventHandler(this.sendImgParamRequest);
                saturate_trb.MouseCaptureChanged += new EventHandler(this.sendImgParamRequest);

                brightness_trb.Scroll += new EventHandler(this.sendImgParamRequest);
                contrast_trb.Scroll += new EventHandler(this.sendImgParamRequest);
                hue_trb.Scroll += new EventHandler(this.sendImgParamRequest);
                saturate_trb.Scroll += new EventHandler(this.sendImgParamRequest);

                brightness_txb.KeyUp += new KeyEventHandler(this.KeyUp);
                contrast_txb.KeyUp += new KeyEventHandler(this.KeyUp);
                hue_txb.KeyUp += new KeyEventHandler(this.KeyUp);
                saturate_txb.KeyUp += new KeyEventHandler(this.KeyUp);
            }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new Exception(
                    string.Format(Intercom.ErrorMessages.GetCamImageSettingsError, camera.conString.ip), ex));
                MsgBox.Show(null, Intercom.ErrorMessages.GetCamImageSettingsError, MsgBoxLevel.Error, null, MessageBoxButtons.OK, ex);
                Close();
            }
        }

        /// <summary>
        /// Forwards each key release in a value text box as a send; a text that does not parse as
        /// an integer is ignored there.
        /// </summary>
        private void KeyUp(object sender, KeyEventArgs e)
        {
            this.sendImgParamRequest(sender, new EventArgs());
        }

        /// <summary>
        /// Picks the setting by a case-insensitive substring of the sender's name, for example
        /// "saturate_lbl" contains "Saturat". It asks the camera for defaults on every click,
        /// updates opt and both controls, then sends with the track bar as sender so the TrackBar
        /// branch builds the URL.
        /// </summary>
        private void setDefaultValue(object sender, System.EventArgs e)
        {
            IAMImageOptions defopt = camera.GetDefaultImageOptions();
            if ((sender as Control).Name.IndexOf("Brightness", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                opt.Brightness = defopt.Brightness;
                brightness_trb.Value = (int)opt.Brightness;
                brightness_txb.Text = opt.Brightness.ToString();
                sendImgParamRequest(brightness_trb, new EventArgs());
            }
            else if ((sender as Control).Name.IndexOf("Contrast", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                opt.Contrast = defopt.Contrast;
                contrast_trb.Value = (int)opt.Contrast;
                contrast_txb.Text = opt.Contrast.ToString();
                sendImgParamRequest(contrast_trb, new EventArgs());
            }
            else if ((sender as Control).Name.IndexOf("Hue", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                opt.Hue = defopt.Hue;
                hue_trb.Value = (int)opt.Hue;
                hue_txb.Text = opt.Hue.ToString();
                sendImgParamRequest(hue_trb, new EventArgs());
            }
            else if ((sender as Control).Name.IndexOf("Saturat", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                opt.Saturation = defopt.Saturation;
                saturate_trb.Value = (int)opt.Saturation;
                saturate_txb.Text = opt.Saturation.ToString();
                sendImgParamRequest(saturate_trb, new EventArgs());
            }
        }
        /// <summary>
        /// Builds a set request for the setting named by the sender and schedules it on a
        /// background task. The value is scaled with Convert.ToInt32, which rounds halves to even:
        /// 50 gives 127.5, rounded to 128; 100 gives 255. The clamp catches typed values outside
        /// the range: 150 gives 382, clamped to 255, and -10 gives -26, clamped to 0.
        /// </summary>
        private void sendImgParamRequest(object sender, System.EventArgs e)
        {
            string Request = string.Empty;
            int val;
            if (sender is TrackBar)
            {
                val = Convert.ToInt32((sender as TrackBar).Value * 255d / 100d);
                if (val < 0) val = 0;
                else if (val > 255) val = 255;
                // The hue setting is sent under the parameter name Chroma; a sender name not
                // listed leaves Request empty.
                switch ((sender as TrackBar).Name)
                {
                    case "brightness_trb":
                        Request = string.Format(
                            "http://{0}:{5}/cgi-bin/videoparameter_cgi?action=set&channel=0&user={1}&pwd={2}&{3}={4}",
                            camera.conString.ip, camera.conString.login, camera.conString.password, "Brightness", val,
                            camera.conString.HttpPort);
                        break;
                    case "contrast_trb":
                        Request = string.Format(
                            "http://{0}:{5}/cgi-bin/videoparameter_cgi?action=set&channel=0&user={1}&pwd={2}&{3}={4}",
                            camera.conString.ip, camera.conString.login, camera.conString.password, "Contrast", val, camera.conString.HttpPort);
                        break;
                    case "hue_trb":
                        Request = string.Format(
                            "http://{0}:{5}/cgi-bin/videoparameter_cgi?action=set&channel=0&user={1}&pwd={2}&{3}={4}",
                            camera.conString.ip, camera.conString.login, camera.conString.password, "Chroma", val,
                            camera.conString.HttpPort);
                        break;
                    case "saturate_trb":
                        Request = string.Format(
                            "http://{0}:{5}/cgi-bin/videoparameter_cgi?action=set&channel=0&user={1}&pwd={2}&{3}={4}",
                            camera.conString.ip, camera.conString.login, camera.conString.password, "Saturation", val, camera.conString.HttpPort);
                        break;
                    default:
                        break;
                }
            }
            // Text boxes use the same scaling and parameter names as the track bars.
            if (sender is TextBox)
            {
                int val2 = 0;
                if (!Int32.TryParse((sender as TextBox).Text, out val2))
                {
                    return;
                }
                val2 = Convert.ToInt32(val2 * 255d / 100d);
                if (val2 < 0) val2 = 0;
                else if (val2 > 255) val2 = 255;
                switch ((sender as TextBox).Name)
                {
                    case "brightness_txb":
                        Request = string.Format(
                            "http://{0}:{5}/cgi-bin/videoparameter_cgi?action=set&channel=0&user={1}&pwd={2}&{3}={4}",
                            camera.conString.ip, camera.conString.login, camera.conString.password, "Brightness", val2,
                            camera.conString.HttpPort);
                        break;
                    case "contrast_txb":
                        Request = string.Format(
                            "http://{0}:{5}/cgi-bin/videoparameter_cgi?action=set&channel=0&user={1}&pwd={2}&{3}={4}",
                            camera.conString.ip, camera.conString.login, camera.conString.password, "Contrast", val2, camera.conString.HttpPort);
                        break;
                    case "hue_txb":
                        Request = string.Format(
                            "http://{0}:{5}/cgi-bin/videoparameter_cgi?action=set&channel=0&user={1}&pwd={2}&{3}={4}",
                            camera.conString.ip, camera.conString.login, camera.conString.password, "Chroma", val2,
                            camera.conString.HttpPort);
                        break;
                    case "saturate_txb":
                        Request = string.Format(
                            "http://{0}:{5}/cgi-bin/videoparameter_cgi?action=set&channel=0&user={1}&pwd={2}&{3}={4}",
                            camera.conString.ip, camera.conString.login, camera.conString.password, "Saturation", val2, camera.conString.HttpPort);
                        break;
                    default:
                        break;
                }
            }
            // Cancelling the previous source stops a task that is still waiting for the 500 ms
            // gap, or keeps it from starting at all since the token is passed to StartNew.
            t_ct.Cancel(true);
            Thread.Sleep(10);
            t_ct = new CancellationTokenSource();
            CancellationToken token = t_ct.Token;
            // The URL is passed as task state, so each task sends the string built for its own
            // call.
            Task.Factory.StartNew((requestUrl) =>
            {
                try
                {
                    // Polls every 1 ms until 500 ms have passed since the last send, returning
                    // without sending if a newer request cancelled this one.
                    while (send_sw.ElapsedMilliseconds < 500)
                    {
                        if (token.IsCancellationRequested)
                            return;
                        Thread.Sleep(1);
                    }
                    try
                    {
                        HttpWebRequest httpWebRequest = HttpSource.GetWebRequest((string)requestUrl, camera.conString, true, true, 100000);
                        // The response is not read here; RespCallback aborts the request when it
                        // completes.
                        httpWebRequest.BeginGetResponse(new AsyncCallback(RespCallback), httpWebRequest);
                    }
                    catch (Exception ex)
                    {
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new Exception(
                            string.Format(Intercom.ErrorMessages.ChangeCamImageSettingsError, camera.conString.ip), ex));
                    }
                    finally
                    {
                        // Restarting in finally spaces the next send 500 ms from this one whether
                        // or not the send threw.
                        send_sw.Restart();
                    }
                }
                catch (Exception)
                { }
            }, Request
            , token);

            // Blocks TrackBar_Scroll from sending again until the timer fires.
            lock (theLock)
            {
                isAllowRequest = false;
            }
            timerAllowRequest.Start();
        }
        /// <summary>
        /// Takes the request from AsyncState and aborts it without reading the response; a
        /// WebException is only written to the console.
        /// </summary>
        public static void RespCallback(IAsyncResult asynchronousResult)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;
                request.Abort();
            }
            catch (WebException webEx)
            {
                Console.WriteLine("\nRespCallback Exception raised!");
                Console.WriteLine("\nMessage:{0}", webEx.Message);
                Console.WriteLine("\nStatus:{0}", webEx.Status);
            }
        }

        /// <summary>
        /// Stops and releases the timer before closing; called when the header's close button is
        /// used.
        /// </summary>
        public void CloseForm()
        {
            timerAllowRequest.Stop();
            timerAllowRequest.Close();
            timerAllowRequest = null;
            this.Close();
        }

        private void ImageSettings_Paint(object sender, PaintEventArgs e)
        {
            // A 4-pixel pen is centred on its path, so this rectangle inset by 2 paints a band
            // from the edge inward; the 1-pixel outline then sits on the outermost pixels, using
            // Width - 1 because DrawRectangle covers width plus one pixel.
            Rectangle border = new Rectangle(2, 2, this.Width - 4, this.Height - 4);
            Graphics g = e.Graphics;
            Pen p = new Pen(Color.FromArgb(81, 81, 81), 4f);
            g.DrawRectangle(p, border);
            p.Dispose();

            Rectangle border2 = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
            Pen p2 = new Pen(Color.FromArgb(32, 32, 32), 1f);
            g.DrawRectangle(p2, border2);
            p2.Dispose();
        }

        private void ImageSettings_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Expects the form to have been shown with an owner, since Owner is used without a
            // check.
            this.Owner.Focus();
        }

        private void MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && (sender as Control).Name == "img_settings_header")
            {
                // Adds the header's position in the form to the click position in the header to
                // get the cursor offset from the form corner. Example: header at (0, 0), click at
                // (30, 10); with the cursor later at (530, 310) MouseMove puts the form at (500,
                // 300).
                _mouseGrabOffset = new Size(
                    e.Location.X + (sender as Control).Location.X,
                    e.Location.Y + (sender as Control).Location.Y);
            }
        }

        private void MouseUp(object sender, MouseEventArgs e)
        {
            _mouseGrabOffset = null;
        }

        private void MouseMove(object sender, MouseEventArgs e)
        {
            if (_mouseGrabOffset.HasValue && (sender as Control).Name == "img_settings_header")
            {
                this.Location = Cursor.Position - _mouseGrabOffset.Value;
            }
        }

        /// <summary>
        /// Fires once per send, 500 ms after it was scheduled, then stops itself until
        /// sendImgParamRequest starts it again.
        /// </summary>
        private void timerAllowRequest_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            lock (theLock)
            {
                isAllowRequest = true;
            }
            timerAllowRequest.Stop();
        }
        /// <summary>
        /// Sends only while isAllowRequest is true, reading it under the lock because the timer
        /// sets it from another thread.
        /// </summary>
        private void TrackBar_Scroll(object sender, EventArgs e)
        {
            bool allowRequest = false;
            lock (theLock)
            {
                allowRequest = isAllowRequest;
            }
            if (allowRequest)
            {
                this.sendImgParamRequest(sender, e);
            }
        }
    }
}
