/*
 * Presents a two-tab dialog for editing a camera's encoding profile. On load it snapshots the
 * current profile and video configuration, then fills the controls from the current profile's
 * options and the camera's audio configuration. Control handlers write each edit straight into
 * videoOptions, which is the current profile's own ProfileOptions object, and enable or disable
 * dependent controls. Switching profile makes the chosen one current and rebuilds every list. OK
 * hands videoOptions to the base form's save event, while Cancel makes the snapshotted profile
 * current again and writes the snapshotted values back into it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using VideoSource;

namespace Peldatro.BSSeries
{
   public class VideoSetForm_BS : BaseDeviceSettingsForm
   {
      /// <summary>
      /// Concrete camera cast from the constructor argument; null when none was passed, in which
      /// case the Load handler fills nothing.
      /// </summary>
      Camera camera;
      /// <summary>
      /// Options being edited, reassigned on every LoadFormOptions call, so handlers always write
      /// into whichever profile is current.
      /// </summary>
      public BSSeriesVideoOptions videoOptions;
      BSAudioOptions audioOptions;
      /// <summary>
      /// Profile that was current when the form loaded, restored by Cancel.
      /// </summary>
      BSProfile oldProfile;
      /// <summary>
      /// Video settings read at load, before any edit, whose fields Cancel copies back.
      /// </summary>
      BSSeriesVideoOptions oldIAMVideoOptions;

      private System.ComponentModel.IContainer components = null;
      private System.Windows.Forms.Label lbIFrame;
      private System.Windows.Forms.Label lbQuality;
      private System.Windows.Forms.Label lbBitrate;
      private System.Windows.Forms.Label lbFrameRate;
      private System.Windows.Forms.ComboBox cbRateControl;
      private System.Windows.Forms.Label label4;
      private System.Windows.Forms.Button btDefaultVideoSettings;
      private System.Windows.Forms.Button btOk;
      private System.Windows.Forms.Button btCancel;
      private System.Windows.Forms.TabControl tcVideoSettings;
      private System.Windows.Forms.TabPage tpBaseVideo;
      private System.Windows.Forms.ComboBox cbResolution;
      private System.Windows.Forms.Label label1;
      private System.Windows.Forms.NumericUpDown numIFrameRate;
      private System.Windows.Forms.NumericUpDown numBitrate;
      private System.Windows.Forms.NumericUpDown numFrameRate;
      private System.Windows.Forms.GroupBox gbVideoSettings;
      private System.Windows.Forms.ComboBox cbProfile;
      private System.Windows.Forms.Label label5;
      private System.Windows.Forms.ComboBox cbVideoFormat;
      private System.Windows.Forms.Label label7;
      private System.Windows.Forms.ComboBox cbQuality;
      private System.Windows.Forms.TabPage tpAditional;
      private System.Windows.Forms.GroupBox groupBox2;
      private System.Windows.Forms.ComboBox cbAudioBitrate;
      private System.Windows.Forms.Label label2;
      private System.Windows.Forms.ComboBox cbAudioFormat;
      private System.Windows.Forms.Label label8;
      private System.Windows.Forms.ComboBox cbSamplingRate;
      private System.Windows.Forms.Label label9;
      private System.Windows.Forms.ComboBox cbSourse;
      private System.Windows.Forms.Label label10;

      /// <summary>
      /// A non-null argument of another IAMCamera type makes the cast throw InvalidCastException.
      /// </summary>
      public VideoSetForm_BS(IAMCamera cam)
      {
         InitializeComponent();
         this.Icon = OEMResources.Items.FormIcon;
         camera = (Camera)cam;
      }


      private void VideoSetForm_Load(object sender, EventArgs e)
      {
         if(camera == null)
            return;

         // Snapshots must be taken before LoadFormOptions, because filling the controls already
         // fires handlers that write into the live profile options.
         audioOptions = camera.GetAudioConfig();
         oldProfile = (BSProfile)camera.Profiles.Current;
         oldIAMVideoOptions = (BSSeriesVideoOptions)camera.GetVideoConfig();
         LoadFormOptions();
      }

      /// <summary>
      /// Only cbProfile is cleared here; the other lists are only appended to, so a repeated call
      /// needs them emptied first, as the profile switch does. Setting a NumericUpDown value or a
      /// value-changed combo fires its handler, which writes the same value back or toggles
      /// dependent controls. Any exception is published and leaves the form partly filled.
      /// </summary>
      private void LoadFormOptions()
      {
         try
         {
            cbProfile.Items.Clear();
            foreach (BSProfile profile in camera.Profiles)
            {
               cbProfile.Items.Add(profile.Name);
            }

            videoOptions = ((BSProfile)camera.Profiles.Current).ProfileOptions;
            cbProfile.SelectedItem = camera.Profiles.Current.Name;

            cbVideoFormat.Items.Add(StreamFormat.H264.ToString());
            cbVideoFormat.Items.Add(StreamFormat.MJPEG.ToString());
            cbVideoFormat.SelectedItem = videoOptions.VideoFormat.ToString();

            foreach (string str in videoOptions.PossibleResolutionList)
            {
               cbResolution.Items.Add(str);
            }

            cbResolution.SelectedItem = videoOptions.ResolutionRepresentation;
            numIFrameRate.Value = videoOptions.KeyInterval;
            // Maximum is raised before Value because NumericUpDown rejects a value above its
            // current Maximum; with the designer maximum of 30, a stored rate of 60 would
            // otherwise throw.
            numFrameRate.Maximum = videoOptions.MaxFrameRate;
            numFrameRate.Value = (decimal)videoOptions.FrameRate;
            numBitrate.Maximum = videoOptions.MaxVideoBitrate;
            numBitrate.Value = videoOptions.Bitrate;
            foreach (RateControl val in Enum.GetValues(typeof(RateControl)))
            {
               cbRateControl.Items.Add(VideoSource.NamedEnumExtensions.GetName(val));
            }

            // Matching ignores case and anything other than "cbr" shows as VBR, so "Cbr" selects
            // CBR while "vbr" or any other text selects VBR.
            string key = videoOptions.RateControl.ToLower();
            if (key == "cbr")
               cbRateControl.SelectedItem = VideoSource.NamedEnumExtensions.GetName(RateControl.CBR);
            else
               cbRateControl.SelectedItem = VideoSource.NamedEnumExtensions.GetName(RateControl.VBR);

            foreach (ImageQuality val in Enum.GetValues(typeof(ImageQuality)))
            {
               cbQuality.Items.Add(val.GetName());
            }

            cbQuality.SelectedItem = videoOptions.ImageQuality.GetName();

            // The audio lists only display values: format, source and bitrate are always disabled,
            // and the sampling rate is enabled only when the camera reports it can be set. No
            // handler writes audio choices back.
            cbAudioFormat.Items.AddRange(audioOptions.AvailableFormats);
            cbAudioFormat.SelectedItem = audioOptions.AudioFormatStr;
            cbAudioFormat.Enabled = false;

            cbSourse.Items.AddRange(audioOptions.AvailableSourses);
            cbSourse.SelectedItem = audioOptions.SourseStr;
            cbSourse.Enabled = false;

            // A single item is added, so index 0 is always valid.
            cbAudioBitrate.Items.Add(audioOptions.AudioBitrate);
            cbAudioBitrate.SelectedIndex = 0;
            cbAudioBitrate.Enabled = false;

            cbSamplingRate.Items.Add(audioOptions.SamplingFreq);
            cbSamplingRate.SelectedIndex = 0;
            cbSamplingRate.Enabled = audioOptions.CanSamplingFreqSet;
         }
         catch (Exception ex)
         {
            Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex, null);
         }
      }

      /// <summary>
      /// Applies fixed defaults by list position for the first two profile entries and does nothing
      /// for any other index. Numeric, format and rate-control assignments reach videoOptions
      /// through their change handlers, while quality and resolution boxes listen only to
      /// SelectionChangeCommitted, which fires on user interaction. Rate-control index 1 is the
      /// second RateControl value in enum order.
      /// </summary>
      private void btDefaultVideoSettings_Click(object sender, EventArgs e)
      {
         if (cbProfile.SelectedIndex == 0)
         {
            numIFrameRate.Value = 50;
            numFrameRate.Value = 25;
            numBitrate.Value = 1536;
            cbQuality.SelectedItem = ImageQuality.Good.GetName();
            cbRateControl.SelectedIndex = 1;
            cbResolution.SelectedIndex = 0;
            cbVideoFormat.SelectedItem = StreamFormat.H264.ToString();
            return;
         }

         if (cbProfile.SelectedIndex == 1)
         {
            numIFrameRate.Value = 50;
            numFrameRate.Value = 15;
            numBitrate.Value = 128;
            cbQuality.SelectedItem = ImageQuality.Good.GetName();
            cbRateControl.SelectedIndex = 1;
            cbResolution.SelectedIndex = 1;
            cbVideoFormat.SelectedItem = StreamFormat.H264.ToString();
         }
      }

      /// <summary>
      /// Decimal-to-uint conversion truncates; the designer minimum of 1 keeps the interval
      /// positive.
      /// </summary>
      private void numIFrameRate_ValueChanged(object sender, EventArgs e)
      {
         videoOptions.KeyInterval = (uint)numIFrameRate.Value;
      }

      private void numFrameRate_ValueChanged(object sender, EventArgs e)
      {
         videoOptions.FrameRate = (float)numFrameRate.Value;
      }

      private void numBitrate_ValueChanged(object sender, EventArgs e)
      {
         videoOptions.Bitrate = (uint)numBitrate.Value;
      }

      /// <summary>
      /// Wired to cbQuality's SelectionChangeCommitted; stores the ImageQuality whose display name
      /// equals the chosen text and leaves the option unchanged when none matches.
      /// </summary>
      private void numQuality_ValueChanged(object sender, EventArgs e)
      {
         foreach (ImageQuality val in Enum.GetValues(typeof(ImageQuality)))
         {
            if(cbQuality.SelectedItem.ToString() == val.GetName())
               videoOptions.ImageQuality=val;
         }
         
      }

      /// <summary>
      /// Makes the profile with the chosen name current; if no name matches, the current one stays.
      /// Lists are emptied first because LoadFormOptions only appends. Edits already made remain in
      /// the previous profile's options object.
      /// </summary>
      private void cbProfile_SelectionChangeCommitted(object sender, EventArgs e)
      {
         foreach (BSProfile profile in camera.Profiles)
         {
            if(profile.Name == cbProfile.SelectedItem.ToString())
               camera.Profiles.Current = profile;
         }

         cbVideoFormat.Items.Clear();
         cbResolution.Items.Clear();
         cbQuality.Items.Clear();
         cbAudioFormat.Items.Clear();
         cbRateControl.Items.Clear();
         cbSourse.Items.Clear();
         cbAudioBitrate.Items.Clear();
         cbSamplingRate.Items.Clear();
         LoadFormOptions();
      }

      /// <summary>
      /// H264 enables rate control, key interval and quality. MJPEG disables rate control and key
      /// interval and forces VBR, whose handler then enables quality and disables bitrate. Any
      /// other text changes nothing.
      /// </summary>
      private void cbVideoFormat_SelectedValueChanged(object sender, EventArgs e)
      {
         if(cbVideoFormat.SelectedItem.ToString() == StreamFormat.H264.ToString())
         {
            videoOptions.VideoFormat = StreamFormat.H264;
            cbRateControl.Enabled = true;
            numIFrameRate.Enabled = true;
            cbQuality.Enabled = true;
            return;
         }

         if(cbVideoFormat.SelectedItem.ToString() == StreamFormat.MJPEG.ToString())
         {
            videoOptions.VideoFormat = StreamFormat.MJPEG;
            cbRateControl.Enabled = false;
            numIFrameRate.Enabled = false;
            cbQuality.Enabled = true;
            cbRateControl.SelectedItem = VideoSource.NamedEnumExtensions.GetName(RateControl.VBR);
         }

      }

      private void cbResolution_SelectionChangeCommitted(object sender, EventArgs e)
      {
         videoOptions.ResolutionRepresentation = cbResolution.SelectedItem.ToString();
      }

      /// <summary>
      /// CBR makes bitrate editable and locks quality; VBR does the reverse. The option is stored
      /// as the literal "CBR" or "VBR", which LoadFormOptions reads back ignoring case.
      /// </summary>
      private void cbRateControl_SelectedValueChanged(object sender, EventArgs e)
      {
         if(cbRateControl.SelectedItem.ToString() == RateControl.CBR.GetName())
         {
            videoOptions.RateControl = "CBR";
            cbQuality.Enabled = false;
            numBitrate.Enabled =true;
            return;
         }

         if(cbRateControl.SelectedItem.ToString() == RateControl.VBR.GetName())
         {
            videoOptions.RateControl = "VBR";
            cbQuality.Enabled = true;
            numBitrate.Enabled = false;
         }

      }

      /// <summary>
      /// Restores the load-time profile and copies seven snapshotted video fields into its options;
      /// options of other profiles visited in the dialog keep their edits. The button's
      /// DialogResult then closes the form.
      /// </summary>
      private void btCancel_Click(object sender, EventArgs e)
      {
         camera.Profiles.Current = oldProfile;
         oldProfile.ProfileOptions.RateControl = oldIAMVideoOptions.RateControl;
         oldProfile.ProfileOptions.VideoFormat = oldIAMVideoOptions.VideoFormat;
         oldProfile.ProfileOptions.ResolutionRepresentation = oldIAMVideoOptions.ResolutionRepresentation;
         oldProfile.ProfileOptions.KeyInterval = oldIAMVideoOptions.KeyInterval;
         oldProfile.ProfileOptions.FrameRate = oldIAMVideoOptions.FrameRate;
         oldProfile.ProfileOptions.Bitrate = oldIAMVideoOptions.Bitrate;
         oldProfile.ProfileOptions.ImageQuality = oldIAMVideoOptions.ImageQuality;
      }

      /// <summary>
      /// Sends the edited video options with the base form's DeviceChannels; audio settings are not
      /// included, and DialogResult OK closes the dialog afterwards.
      /// </summary>
      private void btOk_Click(object sender, EventArgs e)
      {
         OnSaveSettingsNeeded(videoOptions, SettingsCategory.VideoOptions, DeviceChannels, null);
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Besides building the layout, this wires every event handler and sets AcceptButton and
      /// CancelButton, so Enter and Esc run the OK and Cancel handlers; renaming a handler needs
      /// its subscription here changed too.
      /// </summary>
      private void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VideoSetForm_BS));
         this.lbIFrame = new System.Windows.Forms.Label();
         this.lbQuality = new System.Windows.Forms.Label();
         this.lbBitrate = new System.Windows.Forms.Label();
         this.lbFrameRate = new System.Windows.Forms.Label();
         this.cbRateControl = new System.Windows.Forms.ComboBox();
         this.label4 = new System.Windows.Forms.Label();
         this.btDefaultVideoSettings = new System.Windows.Forms.Button();
         this.btOk = new System.Windows.Forms.Button();
         this.btCancel = new System.Windows.Forms.Button();
         this.tcVideoSettings = new System.Windows.Forms.TabControl();
         this.tpBaseVideo = new System.Windows.Forms.TabPage();
         this.gbVideoSettings = new System.Windows.Forms.GroupBox();
         this.cbQuality = new System.Windows.Forms.ComboBox();
         this.cbVideoFormat = new System.Windows.Forms.ComboBox();
         this.label7 = new System.Windows.Forms.Label();
         this.cbProfile = new System.Windows.Forms.ComboBox();
         this.label5 = new System.Windows.Forms.Label();
         this.numBitrate = new System.Windows.Forms.NumericUpDown();
         this.numFrameRate = new System.Windows.Forms.NumericUpDown();
         this.numIFrameRate = new System.Windows.Forms.NumericUpDown();
         this.cbResolution = new System.Windows.Forms.ComboBox();
         this.label1 = new System.Windows.Forms.Label();
         this.tpAditional = new System.Windows.Forms.TabPage();
         this.groupBox2 = new System.Windows.Forms.GroupBox();
         this.cbAudioBitrate = new System.Windows.Forms.ComboBox();
         this.label2 = new System.Windows.Forms.Label();
         this.cbAudioFormat = new System.Windows.Forms.ComboBox();
         this.label8 = new System.Windows.Forms.Label();
         this.cbSamplingRate = new System.Windows.Forms.ComboBox();
         this.label9 = new System.Windows.Forms.Label();
         this.cbSourse = new System.Windows.Forms.ComboBox();
         this.label10 = new System.Windows.Forms.Label();
         this.tcVideoSettings.SuspendLayout();
         this.tpBaseVideo.SuspendLayout();
         this.gbVideoSettings.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.numBitrate)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.numFrameRate)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.numIFrameRate)).BeginInit();
         this.tpAditional.SuspendLayout();
         this.groupBox2.SuspendLayout();
         this.SuspendLayout();
         // 
         // lbIFrame
         // 
         resources.ApplyResources(this.lbIFrame, "lbIFrame");
         this.lbIFrame.Name = "lbIFrame";
         // 
         // lbQuality
         // 
         resources.ApplyResources(this.lbQuality, "lbQuality");
         this.lbQuality.Name = "lbQuality";
         // 
         // lbBitrate
         // 
         resources.ApplyResources(this.lbBitrate, "lbBitrate");
         this.lbBitrate.Name = "lbBitrate";
         // 
         // lbFrameRate
         // 
         resources.ApplyResources(this.lbFrameRate, "lbFrameRate");
         this.lbFrameRate.Name = "lbFrameRate";
         // 
         // cbRateControl
         // 
         resources.ApplyResources(this.cbRateControl, "cbRateControl");
         this.cbRateControl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cbRateControl.FormattingEnabled = true;
         this.cbRateControl.Name = "cbRateControl";
         this.cbRateControl.SelectedValueChanged += new System.EventHandler(this.cbRateControl_SelectedValueChanged);
         // 
         // label4
         // 
         resources.ApplyResources(this.label4, "label4");
         this.label4.Name = "label4";
         // 
         // btDefaultVideoSettings
         // 
         resources.ApplyResources(this.btDefaultVideoSettings, "btDefaultVideoSettings");
         this.btDefaultVideoSettings.Name = "btDefaultVideoSettings";
         this.btDefaultVideoSettings.UseVisualStyleBackColor = true;
         this.btDefaultVideoSettings.Click += new System.EventHandler(this.btDefaultVideoSettings_Click);
         // 
         // btOk
         // 
         resources.ApplyResources(this.btOk, "btOk");
         this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
         this.btOk.Name = "btOk";
         this.btOk.UseVisualStyleBackColor = true;
         this.btOk.Click += new System.EventHandler(this.btOk_Click);
         // 
         // btCancel
         // 
         resources.ApplyResources(this.btCancel, "btCancel");
         this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.btCancel.Name = "btCancel";
         this.btCancel.UseVisualStyleBackColor = true;
         this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
         // 
         // tcVideoSettings
         // 
         resources.ApplyResources(this.tcVideoSettings, "tcVideoSettings");
         this.tcVideoSettings.Controls.Add(this.tpBaseVideo);
         this.tcVideoSettings.Controls.Add(this.tpAditional);
         this.tcVideoSettings.Name = "tcVideoSettings";
         this.tcVideoSettings.SelectedIndex = 0;
         // 
         // tpBaseVideo
         // 
         resources.ApplyResources(this.tpBaseVideo, "tpBaseVideo");
         this.tpBaseVideo.Controls.Add(this.gbVideoSettings);
         this.tpBaseVideo.Name = "tpBaseVideo";
         this.tpBaseVideo.UseVisualStyleBackColor = true;
         // 
         // gbVideoSettings
         // 
         resources.ApplyResources(this.gbVideoSettings, "gbVideoSettings");
         this.gbVideoSettings.Controls.Add(this.cbQuality);
         this.gbVideoSettings.Controls.Add(this.cbVideoFormat);
         this.gbVideoSettings.Controls.Add(this.label7);
         this.gbVideoSettings.Controls.Add(this.cbProfile);
         this.gbVideoSettings.Controls.Add(this.label5);
         this.gbVideoSettings.Controls.Add(this.cbRateControl);
         this.gbVideoSettings.Controls.Add(this.numBitrate);
         this.gbVideoSettings.Controls.Add(this.label4);
         this.gbVideoSettings.Controls.Add(this.numFrameRate);
         this.gbVideoSettings.Controls.Add(this.lbFrameRate);
         this.gbVideoSettings.Controls.Add(this.numIFrameRate);
         this.gbVideoSettings.Controls.Add(this.cbResolution);
         this.gbVideoSettings.Controls.Add(this.label1);
         this.gbVideoSettings.Controls.Add(this.lbBitrate);
         this.gbVideoSettings.Controls.Add(this.lbQuality);
         this.gbVideoSettings.Controls.Add(this.lbIFrame);
         this.gbVideoSettings.Name = "gbVideoSettings";
         this.gbVideoSettings.TabStop = false;
         // 
         // cbQuality
         // 
         resources.ApplyResources(this.cbQuality, "cbQuality");
         this.cbQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cbQuality.FormattingEnabled = true;
         this.cbQuality.Name = "cbQuality";
         this.cbQuality.SelectionChangeCommitted += new System.EventHandler(this.numQuality_ValueChanged);
         // 
         // cbVideoFormat
         // 
         resources.ApplyResources(this.cbVideoFormat, "cbVideoFormat");
         this.cbVideoFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cbVideoFormat.FormattingEnabled = true;
         this.cbVideoFormat.Name = "cbVideoFormat";
         this.cbVideoFormat.SelectedValueChanged += new System.EventHandler(this.cbVideoFormat_SelectedValueChanged);
         // 
         // label7
         // 
         resources.ApplyResources(this.label7, "label7");
         this.label7.Name = "label7";
         // 
         // cbProfile
         // 
         resources.ApplyResources(this.cbProfile, "cbProfile");
         this.cbProfile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cbProfile.FormattingEnabled = true;
         this.cbProfile.Name = "cbProfile";
         this.cbProfile.SelectionChangeCommitted += new System.EventHandler(this.cbProfile_SelectionChangeCommitted);
         // 
         // label5
         // 
         resources.ApplyResources(this.label5, "label5");
         this.label5.Name = "label5";
         // 
         // numBitrate
         // 
         resources.ApplyResources(this.numBitrate, "numBitrate");
         this.numBitrate.Maximum = new decimal(new int[] { 163845, 0, 0, 0 });
         this.numBitrate.Minimum = new decimal(new int[] { 16, 0, 0, 0 });
         this.numBitrate.Name = "numBitrate";
         this.numBitrate.Value = new decimal(new int[] { 32, 0, 0, 0 });
         this.numBitrate.ValueChanged += new System.EventHandler(this.numBitrate_ValueChanged);
         // 
         // numFrameRate
         // 
         resources.ApplyResources(this.numFrameRate, "numFrameRate");
         this.numFrameRate.Maximum = new decimal(new int[] { 30, 0, 0, 0 });
         this.numFrameRate.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
         this.numFrameRate.Name = "numFrameRate";
         this.numFrameRate.Value = new decimal(new int[] { 1, 0, 0, 0 });
         this.numFrameRate.ValueChanged += new System.EventHandler(this.numFrameRate_ValueChanged);
         // 
         // numIFrameRate
         // 
         resources.ApplyResources(this.numIFrameRate, "numIFrameRate");
         this.numIFrameRate.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
         this.numIFrameRate.Name = "numIFrameRate";
         this.numIFrameRate.Value = new decimal(new int[] { 1, 0, 0, 0 });
         this.numIFrameRate.ValueChanged += new System.EventHandler(this.numIFrameRate_ValueChanged);
         // 
         // cbResolution
         // 
         resources.ApplyResources(this.cbResolution, "cbResolution");
         this.cbResolution.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cbResolution.FormattingEnabled = true;
         this.cbResolution.Name = "cbResolution";
         this.cbResolution.SelectionChangeCommitted += new System.EventHandler(this.cbResolution_SelectionChangeCommitted);
         // 
         // label1
         // 
         resources.ApplyResources(this.label1, "label1");
         this.label1.Name = "label1";
         // 
         // tpAditional
         // 
         resources.ApplyResources(this.tpAditional, "tpAditional");
         this.tpAditional.Controls.Add(this.groupBox2);
         this.tpAditional.Name = "tpAditional";
         this.tpAditional.UseVisualStyleBackColor = true;
         // 
         // groupBox2
         // 
         resources.ApplyResources(this.groupBox2, "groupBox2");
         this.groupBox2.Controls.Add(this.cbAudioBitrate);
         this.groupBox2.Controls.Add(this.label2);
         this.groupBox2.Controls.Add(this.cbAudioFormat);
         this.groupBox2.Controls.Add(this.label8);
         this.groupBox2.Controls.Add(this.cbSamplingRate);
         this.groupBox2.Controls.Add(this.label9);
         this.groupBox2.Controls.Add(this.cbSourse);
         this.groupBox2.Controls.Add(this.label10);
         this.groupBox2.Name = "groupBox2";
         this.groupBox2.TabStop = false;
         // 
         // cbAudioBitrate
         // 
         resources.ApplyResources(this.cbAudioBitrate, "cbAudioBitrate");
         this.cbAudioBitrate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cbAudioBitrate.FormattingEnabled = true;
         this.cbAudioBitrate.Name = "cbAudioBitrate";
         // 
         // label2
         // 
         resources.ApplyResources(this.label2, "label2");
         this.label2.Name = "label2";
         // 
         // cbAudioFormat
         // 
         resources.ApplyResources(this.cbAudioFormat, "cbAudioFormat");
         this.cbAudioFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cbAudioFormat.FormattingEnabled = true;
         this.cbAudioFormat.Name = "cbAudioFormat";
         // 
         // label8
         // 
         resources.ApplyResources(this.label8, "label8");
         this.label8.Name = "label8";
         // 
         // cbSamplingRate
         // 
         resources.ApplyResources(this.cbSamplingRate, "cbSamplingRate");
         this.cbSamplingRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cbSamplingRate.FormattingEnabled = true;
         this.cbSamplingRate.Name = "cbSamplingRate";
         // 
         // label9
         // 
         resources.ApplyResources(this.label9, "label9");
         this.label9.Name = "label9";
         // 
         // cbSourse
         // 
         resources.ApplyResources(this.cbSourse, "cbSourse");
         this.cbSourse.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cbSourse.FormattingEnabled = true;
         this.cbSourse.Name = "cbSourse";
         // 
         // label10
         // 
         resources.ApplyResources(this.label10, "label10");
         this.label10.Name = "label10";
         // 
         // VideoSetForm_BS
         // 
         this.AcceptButton = this.btOk;
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.CancelButton = this.btCancel;
         this.Controls.Add(this.tcVideoSettings);
         this.Controls.Add(this.btCancel);
         this.Controls.Add(this.btDefaultVideoSettings);
         this.Controls.Add(this.btOk);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "VideoSetForm_BS";
         this.Load += new System.EventHandler(this.VideoSetForm_Load);
         this.tcVideoSettings.ResumeLayout(false);
         this.tpBaseVideo.ResumeLayout(false);
         this.gbVideoSettings.ResumeLayout(false);
         this.gbVideoSettings.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this.numBitrate)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.numFrameRate)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.numIFrameRate)).EndInit();
         this.tpAditional.ResumeLayout(false);
         this.groupBox2.ResumeLayout(false);
         this.groupBox2.PerformLayout();
         this.ResumeLayout(false);
      }
   }
}
