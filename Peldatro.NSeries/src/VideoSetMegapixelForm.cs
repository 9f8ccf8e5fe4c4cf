/*
 * Dialog that edits a camera's stream settings: stored values for each of three video formats
 * (H.264, MPEG-4, MJPEG), plus audio codec, lighting, flip and mirror, white balance and backlight
 * compensation. Load fills the controls from the options object. LoadProfile then selects the
 * format and calls SetQuality, SetBitrate, SetRateControl, SetResolution and SetFrameRate in that
 * order. SetFrameRate, SetResolution and SetBitrate each read a comma-separated list of allowed
 * values, snap the current value to the nearest entry and rebuild their combo. Two flags steer
 * this: initMode makes the selection handlers return at once while code fills controls, and isLoad
 * tells the Set methods to take the current value from options rather than from the on-screen
 * selection. Combo handlers write into options as soon as the user picks, while the Advanced-tab
 * controls and audio radios reach options only when OK is pressed.
 */
using System;
using System.Windows.Forms;
using VideoSource;
using System.Text.RegularExpressions;
using System.Globalization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Linq;
using System.Collections.Generic;
using Peldatro.Camera;
using Peldatro.AudioVideoFormats;

namespace Peldatro.NSeries
{
    /// <summary>
    /// Relies on BaseDeviceSettingsForm for OnSaveSettingsNeeded, which the OK handler uses to hand
    /// the edited options on for saving.
    /// </summary>
    public class VideoSetMegapixelForm : BaseDeviceSettingsForm
    {
        /// <summary>
        /// Shared settings object that every handler and Set method reads and writes directly, so
        /// combo changes are already in it before OK is pressed.
        /// </summary>
        private NSeriesVideoOptions options;
        /// <summary>
        /// While true, every SelectedIndexChanged handler returns at once, so selecting or filling
        /// combos from code does not write back into options.
        /// </summary>
        private bool initMode;
        /// <summary>
        /// True when the Set methods should take the current value from options (on load, profile
        /// change or defaults); false when they take it from the on-screen selection and write the
        /// snapped result back.
        /// </summary>
        private bool isLoad;
        /// <summary>
        /// Concrete camera whose model and group flags decide which formats, rate-control modes and
        /// frame rates are offered.
        /// </summary>
        private Camera camera;
        private List<object> rateControlItems;
        /// <summary>
        /// Positions of the formats in cbVideoFormat; they must match the order of its three
        /// designer items, and every Set method branches on them.
        /// </summary>
        private int MPEG4Index = 1;
        private int H264Index = 0;
        private int MJPEGIndex = 2;

        private System.ComponentModel.IContainer components;
        private Label lbFrameRate;
        private ComboBox cbRateControl;
        private Label label4;
        private Button btDefaultVideoSettings;
        private Button btOk;
        private Button btCancel;
        private TabControl tcVideoSettings;
        private TabPage tpBaseVideo;
        private Label lbVideoResolution;
        private ComboBox cbVideoResolution;
        private Label label1;
        private ComboBox cbQuality;
        private Label lbQuality;
        private TabPage tpAdvanced;
        private ComboBox cbImageFlip;
        private Label label5;
        private Label label7;
        private ComboBox cbWhiteBallance;
        private Label label8;
        private ComboBox cbFrameRate;
        private Label lbBitrate;
        private ComboBox cbBitrate;
        private Label label2;
        private Panel panel3;
        private RadioButton rb711ulaw;
        private RadioButton rb711alaw;
        private Panel panel5;
        private RadioButton rbLightAuto;
        private RadioButton rbLight50;
        private RadioButton rbLight60;
        private CheckBox checkBoxBLC;
        private Label lblBLC;
        private RadioButton rbAMR;
        private ComboBox cbProfile;
        private Label label6;
        private ComboBox cbVideoFormat;

        public VideoSetMegapixelForm(NSeriesVideoOptions options, IAMCamera camera)
        {
            InitializeComponent();
            Icon = OEMResources.Items.FormIcon;
            this.options = options;
            // Only a Camera instance is accepted because the form needs its model and group flags;
            // anything else, null included, throws.
            this.camera = camera as Camera;
            if (this.camera == null)
            {
                throw new ArgumentInvalidException("camera", camera);
            }
        }
 
        private void VideoSetForm_Load(object sender, EventArgs e)
        {
            // The rate-control list starts with the Auto entry followed by one name per
            // RateControl value; SetRateControl later adds or removes Auto and CBR for each
            // format.
            cbRateControl.Items.Add(Messages.Auto);
            foreach (RateControl val in Enum.GetValues(typeof(RateControl)))
            {
                cbRateControl.Items.Add(val.GetName());
            }

            if (camera.IsN35110Group)
            {
                // Removes the entry at the MJPEG position, leaving two format entries for this
                // camera group.
                cbVideoFormat.Items.RemoveAt(MJPEGIndex);
            }

            // isLoad stays true through all of the filling below so the Set methods take their
            // values from options.
            isLoad = true;
            rateControlItems = new List<object>();
            foreach (object item in cbRateControl.Items)
            {
                rateControlItems.Add(item);
            }

            if (!camera.IsAudioSupported)
            {
                // Only the panel is disabled; the radios keep their checked state and the OK
                // handler still reads them.
                panel3.Enabled = false;
            }

            if (options != null)
            {
                // initMode keeps the profile selection below from firing
                // cbProfile_SelectedIndexChanged, which would run LoadProfile a second time.
                initMode = true;
                cbProfile.Items.Clear();
                cbProfile.Items.AddRange(options.ProfileNames.ToArray());
                cbProfile.SelectedIndex = options.ProfileIndex;
                // LoadProfile clears initMode when it finishes; the controls set after it have no
                // change handlers, so none fires.
                LoadProfile();
                // If the stored audio format is none of the three, no radio is checked.
                if (options.AudioFormat == Peldatro.AudioVideoFormats.StreamFormat.PCMU)
                {
                    rb711ulaw.Checked = true;
                }
                else if (options.AudioFormat == Peldatro.AudioVideoFormats.StreamFormat.PCMA)
                {
                    rb711alaw.Checked = true;
                }
                else if (options.AudioFormat == Peldatro.AudioVideoFormats.StreamFormat.AMR)
                {
                    rbAMR.Checked = true;
                }

                // Lighting text is compared lower-cased, so a stored "50Hz" matches "50hz"; an
                // unknown value leaves all three radios unchecked.
                switch (options.Lighting_string.ToLower())
                {
                    case "auto":
                        rbLightAuto.Checked = true;
                        break;
                    case "50hz":
                        rbLight50.Checked = true;
                        break;
                    case "60hz":
                        rbLight60.Checked = true;
                        break;
                }

                if (camera != null && camera.IsN37210Group)
                {
                    // For this group the value may also be a bare "50" or "60", which the first
                    // switch does not match.
                    switch (options.Lighting_string.ToLower())
                    {
                        case "auto":
                            rbLightAuto.Checked = true;
                            break;
                        case "50":
                            rbLight50.Checked = true;
                            break;
                        case "60":
                            rbLight60.Checked = true;
                            break;
                    }
                }
                // The four flip/mirror pairs map to the four cbImageFlip entries; any other pair
                // leaves the selection as it was.
                if (options.Flip == "off" && options.Mirror == "off")
                {
                    cbImageFlip.SelectedIndex = 0;
                }
                if (options.Flip == "on" && options.Mirror == "off")
                {
                    cbImageFlip.SelectedIndex = 1;
                }
                if (options.Flip == "off" && options.Mirror == "on")
                {
                    cbImageFlip.SelectedIndex = 2;
                }
                if (options.Flip == "on" && options.Mirror == "on")
                {
                    cbImageFlip.SelectedIndex = 3;
                }

                // White-balance names map to the five designer items in order; the OK handler maps
                // the indices back the same way.
                switch (options.WhiteBalance.ToLower())
                {
                    case "auto":
                        cbWhiteBallance.SelectedIndex = 0;
                        break;
                    case "fluorescent":
                        cbWhiteBallance.SelectedIndex = 1;
                        break;
                    case "incandescent":
                        cbWhiteBallance.SelectedIndex = 2;
                        break;
                    case "sunny":
                        cbWhiteBallance.SelectedIndex = 3;
                        break;
                    case "cloudy":
                        cbWhiteBallance.SelectedIndex = 4;
                        break;
                }

                checkBoxBLC.Checked = options.BLC;

                // Cleared so that later user selections reach the handlers.
                initMode = false;
            }
            isLoad = false;
        }

        /// <summary>
        /// Selects the combo entry for options.VideoFormat, treating anything other than H.264 or
        /// MPEG-4 as MJPEG, then refreshes the dependent controls. SetResolution must run before
        /// SetFrameRate because the frame-rate filter reads the resolution values it stores.
        /// initMode is held true so the selections made here do not fire the handlers, and the
        /// finally block clears it even when a Set method throws.
        /// </summary>
        private void LoadProfile()
        {
            if (options != null)
            {
                try
                {
                    initMode = true;

                    if (options.VideoFormat == Peldatro.AudioVideoFormats.StreamFormat.H264)
                    {
                        cbVideoFormat.SelectedIndex = H264Index;
                    }
                    else if (options.VideoFormat == Peldatro.AudioVideoFormats.StreamFormat.MPEG4)
                    {
                        cbVideoFormat.SelectedIndex = MPEG4Index;
                    }
                    else
                    {
                        cbVideoFormat.SelectedIndex = MJPEGIndex;
                    }

                    SetQuality();
                    SetBitrate();
                    SetRateControl();
                    SetResolution();
                    SetFrameRate();
                }
                finally
                {
                    initMode = false;
                }
            }

        }

        /// <summary>
        /// Copies the Advanced-tab and audio controls into options, which no handler has done yet,
        /// then asks the base form to save and sets DialogResult to OK. Any exception is published
        /// and DialogResult stays unset.
        /// </summary>
        private void btOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Index -1 (nothing selected) matches no case and leaves Flip and Mirror
                // unchanged.
                switch (cbImageFlip.SelectedIndex)
                {
                    case 0:
                        options.Flip = "off";
                        options.Mirror = "off";
                        break;
                    case 1:
                        options.Flip = "on";
                        options.Mirror = "off";
                        break;
                    case 2:
                        options.Flip = "off";
                        options.Mirror = "on";
                        break;
                    case 3:
                        options.Flip = "on";
                        options.Mirror = "on";
                        break;
                }

                // Lighting is always written in the "50Hz"/"60Hz"/"auto" form, whichever form was
                // read on load.
                if (rbLight50.Checked)
                {
                    options.Lighting_string = "50Hz";
                }
                if (rbLight60.Checked)
                {
                    options.Lighting_string = "60Hz";
                }
                if (rbLightAuto.Checked)
                {
                    options.Lighting_string = "auto";
                }

                switch (cbWhiteBallance.SelectedIndex)
                {
                    case 0:
                        options.WhiteBalance = "auto";
                        break;
                    case 1:
                        options.WhiteBalance = "fluorescent";
                        break;
                    case 2:
                        options.WhiteBalance = "incandescent";
                        break;
                    case 3:
                        options.WhiteBalance = "sunny";
                        break;
                    case 4:
                        options.WhiteBalance = "cloudy";
                        break;
                }

                if (rb711ulaw.Checked)
                {
                    options.AudioFormat = Peldatro.AudioVideoFormats.StreamFormat.PCMU;
                }
                else if (rb711alaw.Checked)
                {
                    options.AudioFormat = Peldatro.AudioVideoFormats.StreamFormat.PCMA;
                }
                else if (rbAMR.Checked)
                {
                    options.AudioFormat = Peldatro.AudioVideoFormats.StreamFormat.AMR;
                }

                options.BLC = checkBoxBLC.Checked;

                // Saving comes before DialogResult, so a failure here skips the OK result and is
                // published below.
                OnSaveSettingsNeeded(options, SettingsCategory.VideoOptions);
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// On load, selects the cbQuality position whose entry in the format's comma-separated list
        /// equals the stored quant, or else the nearest one; otherwise writes the list value at the
        /// selected position into the format's quant. Example: list "10,20,30" with stored quant 24
        /// gives differences 14, 4 and 6, so position 1 (20) is selected. Nothing happens when the
        /// list is empty or the stored quant is 0.
        /// </summary>
        private void SetQuality()
        {
            string possibleQuant = "";
            int quant = 0;

            if (cbVideoFormat.SelectedIndex == H264Index)
            {
                possibleQuant = options.PossibleQuant_H264;
                quant = options.Quant_H264;
            }
            else if (cbVideoFormat.SelectedIndex == MPEG4Index)
            {
                possibleQuant = options.PossibleQuant_MPEG4;
                quant = options.Quant_MPEG4;
            }
            else
            {
                possibleQuant = options.PossibleQuant_MJPEG;
                quant = options.Quant_MJPEG;
            }

            if (possibleQuant != "" && quant != 0)
            {
                string[] vals = possibleQuant.Split(',');
                if (vals.Length != 0)
                {
                    if (isLoad)
                    {
                        int counter = 0;
                        int nearest = -1;
                        int d = int.MaxValue;
                        // Cleared first so the check after the loop can tell whether an exact
                        // match was found; with duplicate entries the last exact match wins.
                        cbQuality.SelectedIndex = -1;

                        foreach (int val in vals.Select(q => Convert.ToInt32(q)))
                        {
                            if (val == quant)
                            {
                                cbQuality.SelectedIndex = counter;
                            }

                            var d_ = Math.Abs(quant - val);
                            // Strict comparison keeps the earlier entry when two are equally near.
                            if (d_ < d)
                            {
                                d = d_;
                                nearest = counter;
                            }

                            counter++;
                        }

                        //если квант сохраненный в кфг-файле не из списка вариантов, выбираем ближайший из них
                        if (cbQuality.SelectedIndex == -1)
                        {
                            cbQuality.SelectedIndex = nearest;
                        }
                    }
                    else
                    {
                        try
                        {
                            // A selection of -1 or one past the end of the list throws here and is
                            // only published, leaving the quant unchanged.
                            int val_ = int.Parse(vals[cbQuality.SelectedIndex]);
                            if (cbVideoFormat.SelectedIndex == H264Index)
                            {
                                options.Quant_H264 = val_;
                            }
                            else if (cbVideoFormat.SelectedIndex == MPEG4Index)
                            {
                                options.Quant_MPEG4 = val_;
                            }
                            else
                            {
                                options.Quant_MJPEG = val_;
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionManager.Publish(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// First adjusts the rate-control entries for the format: H.264 and MPEG-4 get CBR and Auto
        /// (Auto is removed again for the listed models), and MJPEG loses CBR, and also Auto for
        /// the N37210 group. On load it selects the stored mode and shows the bitrate combo only
        /// for CBR and the quality combo only for VBR. Otherwise it maps the current selection back
        /// to "auto", "cbr" or "vbr" and stores it for the format.
        /// </summary>
        private void SetRateControl()
        {
            string rateControl = "";

            if (cbVideoFormat.SelectedIndex == H264Index)
            {
                rateControl = options.RateControl_H264;
                if (!cbRateControl.Items.Contains(RateControl.CBR.GetName()))
                {
                    // An entry removed while MJPEG was shown is appended at the end, so its
                    // position can differ from the one set up in Load.
                    cbRateControl.Items.Add(RateControl.CBR.GetName());
                }

                if (!cbRateControl.Items.Contains(Messages.Auto))
                {
                    cbRateControl.Items.Add(Messages.Auto);
                }

                if (camera.CamModel.In(Camera.N100, Camera.N120, Camera.N13200, Camera.N13201, Camera.N320, Camera.N500, Camera.N520))
                {
                    cbRateControl.Items.Remove(Messages.Auto);
                }
            }
            else if (cbVideoFormat.SelectedIndex == MPEG4Index)
            {
                rateControl = options.RateControl_MPEG4;
                if (!cbRateControl.Items.Contains(RateControl.CBR.GetName()))
                {
                    cbRateControl.Items.Add(RateControl.CBR.GetName());
                }

                if (!cbRateControl.Items.Contains(Messages.Auto))
                {
                    cbRateControl.Items.Add(Messages.Auto);
                }

                if (camera.CamModel.In(Camera.N100, Camera.N120, Camera.N13200, Camera.N13201, Camera.N320, Camera.N500, Camera.N520))
                {
                    cbRateControl.Items.Remove(Messages.Auto);
                }
            }
            else
            {
                if (camera.IsN37210Group)
                {
                    cbRateControl.Items.Remove(Messages.Auto);
                }

                rateControl = options.RateControl_MJPEG;
                cbRateControl.Items.Remove(RateControl.CBR.GetName());
                // Index 0 is whichever entry is now first; the initMode set by LoadProfile keeps
                // this from firing the handler.
                cbRateControl.SelectedIndex = 0;
            }

            if (isLoad)
            {
                // CBR is not offered for MJPEG, so a stored "cbr" is shown as VBR when at least
                // two entries remain. This comparison is case-sensitive, unlike the switch below.
                rateControl = cbVideoFormat.SelectedIndex == MJPEGIndex && rateControl == "cbr" && cbRateControl.Items.Count >= 2 ? "vbr" : rateControl;
                switch (rateControl.ToLower())
                {
                    case "auto":
                        cbRateControl.SelectedItem = Messages.Auto;
                        cbBitrate.Visible = false;
                        lbBitrate.Visible = false;
                        cbQuality.Visible = false;
                        lbQuality.Visible = false;
                        break;
                    case "cbr":
                        cbRateControl.SelectedItem = RateControl.CBR.GetName();
                        cbQuality.Visible = false;
                        lbQuality.Visible = false;
                        cbBitrate.Visible = true;
                        lbBitrate.Visible = true;
                        break;
                    case "vbr":
                    // Any unrecognised stored value falls through to VBR.
                    default:
                        cbRateControl.SelectedItem = RateControl.VBR.GetName();
                        cbQuality.Visible = true;
                        lbQuality.Visible = true;
                        cbBitrate.Visible = false;
                        lbBitrate.Visible = false;
                        break;
                }
            }
            else
            {
                string rateControlValue;

                // Anything that is neither Auto nor CBR is stored as "vbr".
                if (cbRateControl.SelectedItem.ToString() == Messages.Auto)
                {
                    rateControlValue = "auto";
                }
                else if (cbRateControl.SelectedItem.ToString() == RateControl.CBR.GetName())
                {
                    rateControlValue = "cbr";
                }
                else
                {
                    rateControlValue = "vbr";
                }

                if (cbVideoFormat.SelectedIndex == H264Index)
                {
                    options.RateControl_H264 = rateControlValue;
                }
                else if (cbVideoFormat.SelectedIndex == MPEG4Index)
                {
                    options.RateControl_MPEG4 = rateControlValue;
                }
                else
                {
                    // MJPEG has no bitrate list, so its bitrate combo is hidden when the mode is
                    // stored.
                    cbBitrate.Visible = false;
                    lbBitrate.Visible = false;
                    options.RateControl_MJPEG = rateControlValue;
                }
            }
        }

        /// <summary>
        /// Builds the frame-rate list for the current format, snaps the current rate to the nearest
        /// allowed value, stores it for the format and reselects it in cbFrameRate. The
        /// nearest-value search needs at least one parsed rate, since vals[0] is read without a
        /// check.
        /// </summary>
        private void SetFrameRate()
        {
            string framerates = "";
            List<float> vals = new List<float>(10);

            if (cbVideoFormat.SelectedIndex == H264Index)
            {
                framerates = options.PossibleFPS_H264;
            }
            else if (cbVideoFormat.SelectedIndex == MPEG4Index)
            {
                framerates = options.PossibleFPS_MPEG4;
            }
            else
            {
                framerates = options.PossibleFPS_MJPEG;
            }

            if (framerates != "")
            {
                string[] strs = framerates.Split(',');
                if (strs.Length != 0)
                {
                    int count = strs.Length;

                    var model = camera;
                    bool isMegapixel = model.IsN35110Group || model.IsN13102Group || model.IsN37210Group;
                    // The non-short-circuit | evaluates all three; the result is true when any
                    // format's stored resolution is wider than 640.
                    bool canUse640 =
                        new VideoResolution(options.ResolutionRepresentation_H264).Width > 640 |
                        new VideoResolution(options.ResolutionRepresentation_MJPEG).Width > 640 |
                        new VideoResolution(options.ResolutionRepresentation_MPEG4).Width > 640;

                    // Outside the megapixel groups the last three listed rates are dropped in that
                    // case. Example: "1,5,10,15,20,25,30" keeps 1, 5, 10 and 15. With fewer than
                    // three entries count is negative and nothing is added.
                    if (canUse640 && !isMegapixel)
                    {
                        count = strs.Length - 3;
                    }

                    for (int i = 0; i < count; i++)
                    {
                        try
                        {
                            // Unparseable entries are published and skipped, so vals can be
                            // shorter than the list.
                            vals.Add(float.Parse(strs[i]));
                        }
                        catch (Exception ex)
                        {
                            ExceptionManager.Publish(new ParseFrameRateException(strs[i], ex));
                        }
                    }
                }
            }

            // These two models keep only rates up to 15 when the resolution is wider than 640.
            if (camera.CamModel == "N13100" || camera.CamModel == "N13102")
            {
                if (options.ResolutionWidth > 640)
                {
                    vals = vals.Where(fr => fr <= 15).ToList();
                }
            }

            float currentframerate = 1.0F;
            if (isLoad)
            {
                if (cbVideoFormat.SelectedIndex == H264Index)
                {
                    currentframerate = options.FrameRate_H264;
                }
                else if (cbVideoFormat.SelectedIndex == MPEG4Index)
                {
                    currentframerate = options.FrameRate_MPEG4;
                }
                else
                {
                    currentframerate = options.FrameRate_MJPEG;
                }
            }
            else
            {
                try
                {
                    currentframerate = float.Parse(cbFrameRate.SelectedItem.ToString());
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new ParseFrameRateException(cbFrameRate.SelectedItem.ToString(), ex));
                    // On a parse failure the last allowed rate is used; with an empty list the 1.0
                    // default stays.
                    if (vals.Count > 0)
                    {
                        currentframerate = vals[vals.Count - 1];
                    }
                }

            }

            // An exact match stops the search; otherwise the smallest difference wins, with ties
            // going to the earlier entry. Example: rates 5, 10, 15 and current 12 give differences
            // 7, 2 and 3, so 10 is chosen.
            float d = Math.Abs(vals[0] - currentframerate);
            int nearest = 0;

            for (int i = 0; i < vals.Count; i++)
            {
                var d_ = Math.Abs(vals[i] - currentframerate);
                if (d_ == 0)
                {
                    nearest = i;
                    break;
                }
                if (d_ < d)
                {
                    d = d_;
                    nearest = i;
                }
            }

            // The snapped value is written back even on load, so a stored rate outside the list is
            // corrected in options.
            currentframerate = vals[nearest];

            if (cbVideoFormat.SelectedIndex == H264Index)
            {
                options.FrameRate_H264 = currentframerate;
            }
            else if (cbVideoFormat.SelectedIndex == MPEG4Index)
            {
                options.FrameRate_MPEG4 = currentframerate;
            }
            else
            {
                options.FrameRate_MJPEG = currentframerate;
            }
            cbFrameRate.Items.Clear();
            foreach (float val in vals)
            {
                // Rates are shown rounded to whole numbers, so two rates that round alike appear
                // with the same text.
                cbFrameRate.Items.Add(string.Format("{0:0}", val));
            }
            // Selection is by that rounded text, and if nothing matches the last entry is
            // selected. Outside initMode this fires cbFrameRate_SelectedIndexChanged, which stores
            // the rate again.
            cbFrameRate.SelectedItem = string.Format("{0:0}", currentframerate);
            if (cbFrameRate.SelectedItem == null)
            {
                cbFrameRate.SelectedIndex = cbFrameRate.Items.Count - 1;
            }
        }

        /// <summary>
        /// Turns text such as "512K" or "1.5M" into a number: a trailing K or M in either case
        /// multiplies by 1,000 or 1,000,000, and the rest is parsed with en-US rules. Example:
        /// "1.5M" gives 1,500,000. A parse failure is published and yields 1000. The string must be
        /// non-empty, because its last character is read before the try.
        /// </summary>
        private double ParseBitrate(string Bitrate)
        {
            int len = Bitrate.Length;
            char c = Bitrate.ToUpper()[len - 1];

            double mul;
            if (c == 'K')
            {
                mul = 1000;
            }
            else if (c == 'M')
            {
                mul = 1000 * 1000;
            }
            else
            {
                mul = 1.0F;
            }

            try
            {
                return double.Parse(Bitrate.Substring(0, (c == 'K' || c == 'M') ? len - 1 : len), new CultureInfo("en-US")) * mul;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new ParseBitrateException(Bitrate, ex));
                return 1000;
            }
        }
        /// <summary>
        /// Only H.264 and MPEG-4 have bitrate lists; for MJPEG it returns without touching
        /// cbBitrate. Parses the allowed bitrates and reads the format's stored bitrate text. When
        /// not loading, it snaps that value to the nearest allowed one and writes it back in the
        /// same K/M form. It then rebuilds cbBitrate and selects the entry whose text matches the
        /// current value.
        /// </summary>
        private void SetBitrate()
        {
            List<double> vals = new List<double>(10);
            string bitrates;
            if (cbVideoFormat.SelectedIndex == H264Index)
            {
                bitrates = options.PossibleBitrate_string_H264;
            }
            else if (cbVideoFormat.SelectedIndex == MPEG4Index)
            {
                bitrates = options.PossibleBitrate_string_MPEG4;
            }
            else
            {
                return;
            }
            if (bitrates != "")
            {
                string[] strs = bitrates.Split(',');

                if (strs.Length != 0)
                {
                    foreach (string str in strs)
                    {
                        vals.Add(ParseBitrate(str));
                    }
                }
            }

            double currentbitrate = 1.0F;
            {
                string bitrateWithUnit = "";
                if (cbVideoFormat.SelectedIndex == H264Index)
                {
                    bitrateWithUnit = options.Bitrate_string_H264;
                }
                else if (cbVideoFormat.SelectedIndex == MPEG4Index)
                {
                    bitrateWithUnit = options.Bitrate_string_MPEG4;
                }
                else
                {
                    bitrateWithUnit = options.Bitrate_string_MJPEG;
                }

                try
                {
                    // The first run of up to eleven digits, commas or dots is the number, and the
                    // first M, K or k is the unit; a lower-case m is not recognised. Example:
                    // "2,5M" becomes "2.5" times 10^6, which is 2,500,000. Text with no digits
                    // fails to parse.
                    string bitrateDigits = Regex.Match(bitrateWithUnit, "[0-9\\,\\.]{1,11}").Value;
                    string qualifier = Regex.Match(bitrateWithUnit, "[MKk]").Value.ToLower();
                    int power = qualifier == "m" ? 6 : qualifier == "k" ? 3 : 0;
                    bitrateDigits = bitrateDigits.Replace(",", ".");
                    currentbitrate = double.Parse(bitrateDigits, new CultureInfo("en-US")) * Math.Pow(10, power);
                }
                catch(Exception ex)
                {
                    ExceptionManager.Publish(new ParseBitrateException(bitrateWithUnit, ex));
                    // This fallback needs at least one allowed bitrate.
                    currentbitrate = vals[0];
                }
            }
            // On load the stored value is kept as parsed, without snapping.
            if (!isLoad)
            {
                double d = Math.Abs(vals[0] - currentbitrate);
                int nearest = 0;

                for (int i = 0; i < vals.Count; i++)
                {
                    double d_ = Math.Abs(vals[i] - currentbitrate);
                    if (d_ == 0)
                    {
                        nearest = i;
                        break;
                    }
                    if (d_ < d)
                    {
                        d = d_;
                        nearest = i;
                    }
                }

                currentbitrate = vals[nearest];

                string bitratetxt;

                // The formatting matches the list entries built below, so the stored text equals
                // one of them. Example: 1,500,000 is divided by 1,000,000 and written with an M
                // suffix.
                if (currentbitrate >= 1000000)
                {
                    bitratetxt = string.Format("{0}M", currentbitrate / 1000000.0F);
                }
                else if (currentbitrate >= 1000)
                {
                    bitratetxt = string.Format("{0}K", currentbitrate / 1000.0F);
                }
                else
                {
                    bitratetxt = string.Format("{0}", currentbitrate);
                }

                if (cbVideoFormat.SelectedIndex == H264Index)
                {
                    options.Bitrate_string_H264 = bitratetxt;
                }
                else if (cbVideoFormat.SelectedIndex == MPEG4Index)
                {
                    options.Bitrate_string_MPEG4 = bitratetxt;
                }
                else
                {
                    options.Bitrate_string_MJPEG = bitratetxt;
                }
            }

            // Rebuilt on every call, load or not.
            cbBitrate.Items.Clear();
            foreach (double val in vals)
            {
                string bitratetxt;

                if (val >= 1000000)
                {
                    bitratetxt = string.Format("{0}M", val / 1000000.0F);
                }
                else if (val >= 1000)
                {
                    bitratetxt = string.Format("{0}K", val / 1000.0F);
                }
                else
                {
                    bitratetxt = string.Format("{0}", val);
                }

                cbBitrate.Items.Add(bitratetxt);
            }

            string bitratestr;
            if (currentbitrate >= 1000000)
            {
                bitratestr = string.Format("{0}M", currentbitrate / 1000000.0F);
            }
            else if (currentbitrate >= 1000)
            {
                bitratestr = string.Format("{0}K", currentbitrate / 1000.0F);
            }
            else
            {
                bitratestr = string.Format("{0}", currentbitrate);
            }

            // Selection works by text, so it matches only when the current value formats exactly
            // like a list entry.
            cbBitrate.SelectedItem = bitratestr;
        }

        /// <summary>
        /// Builds the resolution list for the current format, snaps the current resolution to the
        /// entry with the nearest pixel count, stores that entry's text for the format and
        /// reselects it. Like the frame-rate search, it needs at least one entry.
        /// </summary>
        private void SetResolution()
        {
            string resolutions = "";
            List<VideoResolution> vals = new List<VideoResolution>(10);

            if (cbVideoFormat.SelectedIndex == H264Index)
            {
                resolutions = options.PossibleResolution_H264;
            }
            else if (cbVideoFormat.SelectedIndex == MPEG4Index)
            {
                resolutions = options.PossibleResolution_MPEG4;
            }
            else
            {
                resolutions = options.PossibleResolution_MJPEG;
            }

            if (resolutions != "")
            {
                string[] strs = resolutions.Split(',');
                if (strs.Length != 0)
                {
                    foreach (string str in strs)
                    {
                        vals.Add(new VideoResolution(str));
                    }
                }
            }

            VideoResolution currentresolution = new VideoResolution();
            if (isLoad)
            {
                if (cbVideoFormat.SelectedIndex == H264Index)
                {
                    currentresolution = new VideoResolution(options.ResolutionRepresentation_H264);
                }
                else if (cbVideoFormat.SelectedIndex == MPEG4Index)
                {
                    currentresolution = new VideoResolution(options.ResolutionRepresentation_MPEG4);
                }
                else
                {
                    currentresolution = new VideoResolution(options.ResolutionRepresentation_MJPEG);
                }
            }
            else
            {
                try
                {
                    currentresolution = new VideoResolution(cbVideoResolution.SelectedItem.ToString());
                }

                catch (Exception ex)
                {
                    ExceptionManager.Publish(new ParseFrameRateException(cbVideoResolution.SelectedItem.ToString(), ex));
                    // On a parse failure the last listed resolution is used.
                    if (vals.Count > 0)
                    {
                        currentresolution = vals[vals.Count - 1];
                    }
                }
            }

            // Distance is the difference in pixel counts. Example: a current 1280 by 1024
            // resolution (1,310,720 pixels) against 640x480, 1280x960 and 1600x1200 gives
            // 1,003,520, 81,920 and 609,280, so 1280x960 is chosen.
            float d = Math.Abs(vals[0].Width * vals[0].Height - currentresolution.Width * currentresolution.Height);
            int nearest = 0;

            for (int i = 0; i < vals.Count; i++)
            {
                var d_ = Math.Abs(vals[i].Width * vals[i].Height - currentresolution.Width * currentresolution.Height);
                if (d_ == 0)
                {
                    nearest = i;
                    break;
                }
                if (d_ < d)
                {
                    d = d_;
                    nearest = i;
                }
            }

            // Written back even on load, so options always ends up holding a listed resolution.
            currentresolution = vals[nearest];

            if (cbVideoFormat.SelectedIndex == H264Index)
            {
                options.ResolutionRepresentation_H264 = currentresolution.Representation;
            }
            else if (cbVideoFormat.SelectedIndex == MPEG4Index)
            {
                options.ResolutionRepresentation_MPEG4 = currentresolution.Representation;
            }
            else
            {
                options.ResolutionRepresentation_MJPEG = currentresolution.Representation;
            }
            cbVideoResolution.Items.Clear();
            foreach (VideoResolution val in vals)
            {
                cbVideoResolution.Items.Add(val.Representation);
            }
            // If no item has that text, the last entry is selected.
            cbVideoResolution.SelectedItem = currentresolution.Representation;
            if (cbVideoResolution.SelectedItem == null)
            {
                cbVideoResolution.SelectedIndex = cbVideoResolution.Items.Count - 1;
            }
        }

        /// <summary>
        /// Overwrites the stored resolution, frame rate and rate control for all three formats, and
        /// the bitrate for H.264 and MPEG-4, with fixed values. Sets each quant to the first value
        /// in its list and selects PCMU audio; lighting, flip, white balance and BLC are left as
        /// they are. It then reloads the form through the format handler with isLoad true, so the
        /// Set methods read these new values instead of the current selections.
        /// </summary>
        private void btDefaultVideoSettings_Click(object sender, EventArgs e)
        {
            options.ResolutionRepresentation_H264 = "1280x1024";
            options.FrameRate_H264 = 15.0F;
            options.RateControl_H264 = "vbr";
            options.Bitrate_string_H264 = "6M";
            string[] vals = options.PossibleQuant_H264.Split(',');
            if (vals.Length != 0)
            {
                options.Quant_H264 = Convert.ToInt32(vals[0]);
            }

            options.ResolutionRepresentation_MPEG4 = "1280x1024";
            options.FrameRate_MPEG4 = 15.0F;
            options.RateControl_MPEG4 = "vbr";
            options.Bitrate_string_MPEG4 = "2M";
            vals = options.PossibleQuant_MPEG4.Split(',');
            if (vals.Length != 0)
            {
                options.Quant_MPEG4 = Convert.ToInt32(vals[0]);
            }

            options.ResolutionRepresentation_MJPEG = "1280x1024";
            options.FrameRate_MJPEG = 15.0F;
            options.RateControl_MJPEG = "auto";
            vals = options.PossibleQuant_MJPEG.Split(',');
            if (vals.Length != 0)
            {
                options.Quant_MJPEG = Convert.ToInt32(vals[0]);
            }

            options.AudioFormat = Peldatro.AudioVideoFormats.StreamFormat.PCMU;
            rb711ulaw.Checked = true;

            isLoad = true;
            // The handler also rewrites options.VideoFormat from the current selection before
            // LoadProfile runs.
            cbVideoFormat_SelectedIndexChanged(cbVideoFormat, new EventArgs());
            isLoad = false;
        }

        /// <summary>
        /// Ignored while code is filling the form. Records the chosen format and reloads the
        /// dependent controls. When the user makes the change, isLoad is false, so the on-screen
        /// quality position, rate-control entry, resolution and frame rate are carried into the new
        /// format's values, snapped to its lists. Its bitrate comes from its own stored text.
        /// </summary>
        private void cbVideoFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            if (cbVideoFormat.SelectedIndex == MJPEGIndex)
            {
                options.VideoFormat = Peldatro.AudioVideoFormats.StreamFormat.MJPEG;
            }
            else if (cbVideoFormat.SelectedIndex == MPEG4Index)
            {
                options.VideoFormat = Peldatro.AudioVideoFormats.StreamFormat.MPEG4;
            }
            else if (cbVideoFormat.SelectedIndex == H264Index)
            {
                options.VideoFormat = Peldatro.AudioVideoFormats.StreamFormat.H264;
            }
            LoadProfile();
        }

        private void cbFrameRate_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }
            options.FrameRate = (float)Convert.ToDouble(cbFrameRate.Text);

            if (cbVideoFormat.SelectedIndex == H264Index)
            {
                options.FrameRate_H264 = options.FrameRate;
            }
            else if (cbVideoFormat.SelectedIndex == MPEG4Index)
            {
                options.FrameRate_MPEG4 = options.FrameRate;
            }
            else
            {
                options.FrameRate_MJPEG = options.FrameRate;
            }

        }


        /// <summary>
        /// Stores the chosen resolution for the current format, then rebuilds the frame-rate list,
        /// whose limits depend on resolution width; SetFrameRate runs with isLoad false and keeps
        /// the allowed rate nearest to the current selection.
        /// </summary>
        private void cbVideoResolution_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }
            options.ResolutionRepresentation = (string)cbVideoResolution.SelectedItem;

            if (cbVideoFormat.SelectedIndex == H264Index)
            {
                options.ResolutionRepresentation_H264 = options.ResolutionRepresentation;
            }
            else if (cbVideoFormat.SelectedIndex == MPEG4Index)
            {
                options.ResolutionRepresentation_MPEG4 = options.ResolutionRepresentation;
            }
            else
            {
                options.ResolutionRepresentation_MJPEG = options.ResolutionRepresentation;
            }

            SetFrameRate();
        }

        /// <summary>
        /// Shows the quality combo only for VBR and the bitrate combo only for CBR, and stores the
        /// mode for the current format. Choosing VBR also calls SetQuality, which writes the quant
        /// at the selected quality position. A selection matching none of the three names copies
        /// whatever options.RateControl already held.
        /// </summary>
        private void cbRateControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            if (cbRateControl.SelectedItem.ToString() == Messages.Auto)
            {
                options.RateControl = "auto";
                cbQuality.Visible = lbQuality.Visible = false;
                cbBitrate.Visible = lbBitrate.Visible = false;
            }
            else if (cbRateControl.SelectedItem.ToString() == RateControl.VBR.GetName())
            {
                options.RateControl = "vbr";
                cbQuality.Visible = lbQuality.Visible = true;
                cbBitrate.Visible = lbBitrate.Visible = false;
                SetQuality();
            }
            else if (cbRateControl.SelectedItem.ToString() == RateControl.CBR.GetName())
            {
                options.RateControl = "cbr";
                cbQuality.Visible = lbQuality.Visible = false;
                cbBitrate.Visible = lbBitrate.Visible = true;
            }

            if (cbVideoFormat.SelectedIndex == H264Index)
            {
                options.RateControl_H264 = options.RateControl;
            }
            else if (cbVideoFormat.SelectedIndex == MPEG4Index)
            {
                options.RateControl_MPEG4 = options.RateControl;
            }
            else
            {
                options.RateControl_MJPEG = options.RateControl;
            }
        }

        private void cbBitrate_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            // The text is stored as shown, for example "2M", without going through ParseBitrate.
            string bitrateval = (string)cbBitrate.SelectedItem;

            if (cbVideoFormat.SelectedIndex == H264Index)
            {
                options.Bitrate_string_H264 = bitrateval;
            }
            else if (cbVideoFormat.SelectedIndex == MPEG4Index)
            {
                options.Bitrate_string_MPEG4 = bitrateval;
            }
            else
            {
                options.Bitrate_string_MJPEG = bitrateval;
            }
        }

        /// <summary>
        /// Maps the selected quality position to the quant at the same position in the format's
        /// list.
        /// </summary>
        private void cbQuality_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            if (cbVideoFormat.SelectedIndex == H264Index)
            {
                options.Quant_H264 = QualityToQuant(options.PossibleQuant_H264);
            }
            else if (cbVideoFormat.SelectedIndex == MPEG4Index)
            {
                options.Quant_MPEG4 = QualityToQuant(options.PossibleQuant_MPEG4);
            }
            else
            {
                options.Quant_MJPEG = QualityToQuant(options.PossibleQuant_MJPEG);
            }

        }

        /// <summary>
        /// Returns the entry of the comma-separated list at cbQuality's position. Example:
        /// "10,20,30" at position 1 returns 20. A position of -1 or one past the list returns 0.
        /// The post-increment compares before counting up, so the first entry is position 0.
        /// </summary>
        private int QualityToQuant(string possibleQuant)
        {
            string[] vals = possibleQuant.Split(',');

            if (vals.Length != 0)
            {
                int counter = 0;
                foreach (string val in vals)
                {
                    if (counter++ == cbQuality.SelectedIndex)
                    {
                        return Convert.ToInt32(val);
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Records the new profile index and reloads all format controls from options with isLoad
        /// true, so stored values are shown instead of carrying the previous selections over.
        /// </summary>
        private void cbProfile_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            isLoad = true;
            options.ProfileIndex = cbProfile.SelectedIndex;
            LoadProfile();
            isLoad = false;
        }

        /// <summary>
        /// Disposes the designer container before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout. The three cbVideoFormat items must stay in the order of the index
        /// fields. The four cbImageFlip and five cbWhiteBallance items must match the positions
        /// used in Load and the OK handler. The five fixed cbQuality items are the positions
        /// matched against the quant lists. Only the base-tab combos get change handlers; the
        /// Advanced-tab controls and audio radios are read only on OK, and Cancel closes with
        /// DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VideoSetMegapixelForm));
            lbFrameRate = new Label();
            cbRateControl = new ComboBox();
            label4 = new Label();
            btDefaultVideoSettings = new Button();
            btOk = new Button();
            btCancel = new Button();
            tcVideoSettings = new TabControl();
            tpBaseVideo = new TabPage();
            cbVideoFormat = new ComboBox();
            cbProfile = new ComboBox();
            label6 = new Label();
            panel3 = new Panel();
            rbAMR = new RadioButton();
            rb711ulaw = new RadioButton();
            rb711alaw = new RadioButton();
            label2 = new Label();
            cbBitrate = new ComboBox();
            lbBitrate = new Label();
            cbFrameRate = new ComboBox();
            cbQuality = new ComboBox();
            lbQuality = new Label();
            label1 = new Label();
            cbVideoResolution = new ComboBox();
            lbVideoResolution = new Label();
            tpAdvanced = new TabPage();
            checkBoxBLC = new CheckBox();
            lblBLC = new Label();
            panel5 = new Panel();
            rbLightAuto = new RadioButton();
            rbLight50 = new RadioButton();
            rbLight60 = new RadioButton();
            cbWhiteBallance = new ComboBox();
            label8 = new Label();
            label7 = new Label();
            cbImageFlip = new ComboBox();
            label5 = new Label();
            tcVideoSettings.SuspendLayout();
            tpBaseVideo.SuspendLayout();
            panel3.SuspendLayout();
            tpAdvanced.SuspendLayout();
            panel5.SuspendLayout();
            SuspendLayout();
            // 
            // lbFrameRate
            // 
            resources.ApplyResources(lbFrameRate, "lbFrameRate");
            lbFrameRate.Name = "lbFrameRate";
            // 
            // cbRateControl
            // 
            resources.ApplyResources(cbRateControl, "cbRateControl");
            cbRateControl.DropDownStyle = ComboBoxStyle.DropDownList;
            cbRateControl.FormattingEnabled = true;
            cbRateControl.Name = "cbRateControl";
            cbRateControl.SelectedIndexChanged += new EventHandler(cbRateControl_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // btDefaultVideoSettings
            // 
            resources.ApplyResources(btDefaultVideoSettings, "btDefaultVideoSettings");
            btDefaultVideoSettings.Name = "btDefaultVideoSettings";
            btDefaultVideoSettings.UseVisualStyleBackColor = true;
            btDefaultVideoSettings.Click += new EventHandler(btDefaultVideoSettings_Click);
            // 
            // btOk
            // 
            resources.ApplyResources(btOk, "btOk");
            btOk.Name = "btOk";
            btOk.UseVisualStyleBackColor = true;
            btOk.Click += new EventHandler(btOk_Click);
            // 
            // btCancel
            // 
            resources.ApplyResources(btCancel, "btCancel");
            btCancel.DialogResult = DialogResult.Cancel;
            btCancel.Name = "btCancel";
            btCancel.UseVisualStyleBackColor = true;
            // 
            // tcVideoSettings
            // 
            resources.ApplyResources(tcVideoSettings, "tcVideoSettings");
            tcVideoSettings.Controls.Add(tpBaseVideo);
            tcVideoSettings.Controls.Add(tpAdvanced);
            tcVideoSettings.Name = "tcVideoSettings";
            tcVideoSettings.SelectedIndex = 0;
            // 
            // tpBaseVideo
            // 
            tpBaseVideo.BackColor = System.Drawing.SystemColors.Control;
            tpBaseVideo.Controls.Add(cbVideoFormat);
            tpBaseVideo.Controls.Add(cbProfile);
            tpBaseVideo.Controls.Add(label6);
            tpBaseVideo.Controls.Add(panel3);
            tpBaseVideo.Controls.Add(label2);
            tpBaseVideo.Controls.Add(cbBitrate);
            tpBaseVideo.Controls.Add(lbBitrate);
            tpBaseVideo.Controls.Add(cbFrameRate);
            tpBaseVideo.Controls.Add(cbQuality);
            tpBaseVideo.Controls.Add(lbQuality);
            tpBaseVideo.Controls.Add(label1);
            tpBaseVideo.Controls.Add(cbVideoResolution);
            tpBaseVideo.Controls.Add(cbRateControl);
            tpBaseVideo.Controls.Add(btDefaultVideoSettings);
            tpBaseVideo.Controls.Add(lbVideoResolution);
            tpBaseVideo.Controls.Add(lbFrameRate);
            tpBaseVideo.Controls.Add(label4);
            resources.ApplyResources(tpBaseVideo, "tpBaseVideo");
            tpBaseVideo.Name = "tpBaseVideo";
            // 
            // cbVideoFormat
            // 
            resources.ApplyResources(cbVideoFormat, "cbVideoFormat");
            cbVideoFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            cbVideoFormat.FormattingEnabled = true;
            cbVideoFormat.Items.AddRange(new object[] {
                resources.GetString("cbVideoFormat.Items"),
                resources.GetString("cbVideoFormat.Items1"),
                resources.GetString("cbVideoFormat.Items2")});
            cbVideoFormat.Name = "cbVideoFormat";
            cbVideoFormat.SelectedIndexChanged += new EventHandler(cbVideoFormat_SelectedIndexChanged);
            // 
            // cbProfile
            // 
            resources.ApplyResources(cbProfile, "cbProfile");
            cbProfile.DropDownStyle = ComboBoxStyle.DropDownList;
            cbProfile.FormattingEnabled = true;
            cbProfile.Name = "cbProfile";
            cbProfile.SelectedIndexChanged += new EventHandler(cbProfile_SelectedIndexChanged);
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            // 
            // panel3
            // 
            resources.ApplyResources(panel3, "panel3");
            panel3.Controls.Add(rbAMR);
            panel3.Controls.Add(rb711ulaw);
            panel3.Controls.Add(rb711alaw);
            panel3.Name = "panel3";
            // 
            // rbAMR
            // 
            resources.ApplyResources(rbAMR, "rbAMR");
            rbAMR.Name = "rbAMR";
            rbAMR.TabStop = true;
            rbAMR.UseVisualStyleBackColor = true;
            // 
            // rb711ulaw
            // 
            resources.ApplyResources(rb711ulaw, "rb711ulaw");
            rb711ulaw.Name = "rb711ulaw";
            rb711ulaw.TabStop = true;
            rb711ulaw.UseVisualStyleBackColor = true;
            // 
            // rb711alaw
            // 
            resources.ApplyResources(rb711alaw, "rb711alaw");
            rb711alaw.Name = "rb711alaw";
            rb711alaw.TabStop = true;
            rb711alaw.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // cbBitrate
            // 
            resources.ApplyResources(cbBitrate, "cbBitrate");
            cbBitrate.DropDownStyle = ComboBoxStyle.DropDownList;
            cbBitrate.FormattingEnabled = true;
            cbBitrate.Name = "cbBitrate";
            cbBitrate.SelectedIndexChanged += new EventHandler(cbBitrate_SelectedIndexChanged);
            // 
            // lbBitrate
            // 
            resources.ApplyResources(lbBitrate, "lbBitrate");
            lbBitrate.Name = "lbBitrate";
            // 
            // cbFrameRate
            // 
            resources.ApplyResources(cbFrameRate, "cbFrameRate");
            cbFrameRate.DropDownStyle = ComboBoxStyle.DropDownList;
            cbFrameRate.FormattingEnabled = true;
            cbFrameRate.Name = "cbFrameRate";
            cbFrameRate.SelectedIndexChanged += new EventHandler(cbFrameRate_SelectedIndexChanged);
            // 
            // cbQuality
            // 
            resources.ApplyResources(cbQuality, "cbQuality");
            cbQuality.DropDownStyle = ComboBoxStyle.DropDownList;
            cbQuality.FormattingEnabled = true;
            cbQuality.Items.AddRange(new object[] {
                resources.GetString("cbQuality.Items"),
                resources.GetString("cbQuality.Items1"),
                resources.GetString("cbQuality.Items2"),
                resources.GetString("cbQuality.Items3"),
                resources.GetString("cbQuality.Items4")});
            cbQuality.Name = "cbQuality";
            cbQuality.SelectedIndexChanged += new EventHandler(cbQuality_SelectedIndexChanged);
            // 
            // lbQuality
            // 
            resources.ApplyResources(lbQuality, "lbQuality");
            lbQuality.Name = "lbQuality";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // cbVideoResolution
            // 
            resources.ApplyResources(cbVideoResolution, "cbVideoResolution");
            cbVideoResolution.DropDownStyle = ComboBoxStyle.DropDownList;
            cbVideoResolution.FormattingEnabled = true;
            cbVideoResolution.Name = "cbVideoResolution";
            cbVideoResolution.SelectedIndexChanged += new EventHandler(cbVideoResolution_SelectedIndexChanged);
            // 
            // lbVideoResolution
            // 
            resources.ApplyResources(lbVideoResolution, "lbVideoResolution");
            lbVideoResolution.Name = "lbVideoResolution";
            // 
            // tpAdvanced
            // 
            tpAdvanced.BackColor = System.Drawing.SystemColors.Control;
            tpAdvanced.Controls.Add(checkBoxBLC);
            tpAdvanced.Controls.Add(lblBLC);
            tpAdvanced.Controls.Add(panel5);
            tpAdvanced.Controls.Add(cbWhiteBallance);
            tpAdvanced.Controls.Add(label8);
            tpAdvanced.Controls.Add(label7);
            tpAdvanced.Controls.Add(cbImageFlip);
            tpAdvanced.Controls.Add(label5);
            resources.ApplyResources(tpAdvanced, "tpAdvanced");
            tpAdvanced.Name = "tpAdvanced";
            // 
            // checkBoxBLC
            // 
            resources.ApplyResources(checkBoxBLC, "checkBoxBLC");
            checkBoxBLC.Name = "checkBoxBLC";
            checkBoxBLC.UseVisualStyleBackColor = true;
            // 
            // lblBLC
            // 
            resources.ApplyResources(lblBLC, "lblBLC");
            lblBLC.Name = "lblBLC";
            // 
            // panel5
            // 
            panel5.Controls.Add(rbLightAuto);
            panel5.Controls.Add(rbLight50);
            panel5.Controls.Add(rbLight60);
            resources.ApplyResources(panel5, "panel5");
            panel5.Name = "panel5";
            // 
            // rbLightAuto
            // 
            resources.ApplyResources(rbLightAuto, "rbLightAuto");
            rbLightAuto.Name = "rbLightAuto";
            rbLightAuto.TabStop = true;
            rbLightAuto.UseVisualStyleBackColor = true;
            // 
            // rbLight50
            // 
            resources.ApplyResources(rbLight50, "rbLight50");
            rbLight50.Name = "rbLight50";
            rbLight50.TabStop = true;
            rbLight50.UseVisualStyleBackColor = true;
            // 
            // rbLight60
            // 
            resources.ApplyResources(rbLight60, "rbLight60");
            rbLight60.Name = "rbLight60";
            rbLight60.TabStop = true;
            rbLight60.UseVisualStyleBackColor = true;
            // 
            // cbWhiteBallance
            // 
            cbWhiteBallance.DropDownStyle = ComboBoxStyle.DropDownList;
            cbWhiteBallance.FormattingEnabled = true;
            cbWhiteBallance.Items.AddRange(new object[] {
                resources.GetString("cbWhiteBallance.Items"),
                resources.GetString("cbWhiteBallance.Items1"),
                resources.GetString("cbWhiteBallance.Items2"),
                resources.GetString("cbWhiteBallance.Items3"),
                resources.GetString("cbWhiteBallance.Items4")});
            resources.ApplyResources(cbWhiteBallance, "cbWhiteBallance");
            cbWhiteBallance.Name = "cbWhiteBallance";
            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            label8.Name = "label8";
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";
            // 
            // cbImageFlip
            // 
            cbImageFlip.DropDownStyle = ComboBoxStyle.DropDownList;
            cbImageFlip.FormattingEnabled = true;
            cbImageFlip.Items.AddRange(new object[] {
                resources.GetString("cbImageFlip.Items"),
                resources.GetString("cbImageFlip.Items1"),
                resources.GetString("cbImageFlip.Items2"),
                resources.GetString("cbImageFlip.Items3")});
            resources.ApplyResources(cbImageFlip, "cbImageFlip");
            cbImageFlip.Name = "cbImageFlip";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // VideoSetMegapixelForm
            // 
            AcceptButton = btOk;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btCancel;
            Controls.Add(tcVideoSettings);
            Controls.Add(btCancel);
            Controls.Add(btOk);
            FormBorderStyle = FormBorderStyle.Fixed3D;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "VideoSetMegapixelForm";
            Load += new EventHandler(VideoSetForm_Load);
            tcVideoSettings.ResumeLayout(false);
            tpBaseVideo.ResumeLayout(false);
            tpBaseVideo.PerformLayout();
            panel3.ResumeLayout(false);
            panel3.PerformLayout();
            tpAdvanced.ResumeLayout(false);
            tpAdvanced.PerformLayout();
            panel5.ResumeLayout(false);
            panel5.PerformLayout();
            ResumeLayout(false);
        }
    }
}
