/*
 * Runs a settings dialog for a network video device: stream display and image scaling choices, the
 * transport protocol, and a read-only view of its profiles. The second constructor stores the
 * options and device. On Load, their flags and values are copied into the radio buttons and the
 * profile control. OK writes the choices back, marks the device for reconnection and raises a save
 * request for the video options. Default resets only the protocol choice, and Cancel closes
 * without writing anything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VideoSource;
using Peldatro.Camera;
using Peldatro.NVR;

namespace Peldatro.BDRSeries
{
    /// <summary>
    /// Dialog that edits the device's display and scaling flags and the transport protocol in
    /// options. Profiles are shown read-only.
    /// </summary>
    public class VideoSetForm : BaseDeviceSettingsForm
    {
        #region Fileds

        /// <summary>
        /// Set only by the second constructor. With the parameterless one, both stay null and Load
        /// leaves every control at its designer default.
        /// </summary>
        private IAMNVR device = null;
        private BDRSeriesVideoOptions options = null;
        #endregion

        #region Designer Fields

        private System.ComponentModel.IContainer components = null;
        private Button btOk;
        private Button btCancel;
        private TabControl tcVideoSettings;
        private TabPage tpBaseVideo;
        private GroupBox gbScaleSettings;
        private RadioButton rbField;
        private RadioButton rbCrop;
        private GroupBox gbVideoStreamSettings;
        private RadioButton rbVideoNotDisplay;
        private RadioButton rbVideoAlwaysDisplay;
        private Button btDefault;
        private GroupBox groupBox2;
        private RadioButton rbRtspTcp;
        private RadioButton rbRtspUdp;
        private ProfileSettings profileSettings;
        #endregion


        #region Constructor
        /// <summary>
        /// Builds the controls and sets the icon. The overload chains here first, so the controls
        /// exist before options and device are stored.
        /// </summary>
        public VideoSetForm() 
        {            
            InitializeComponent();

            // Загружаем иконку
            this.Icon = OEMResources.Items.FormIcon;
        }

        /// <summary>
        /// Only the references are stored here. Values are read from them on Load and written back
        /// on OK.
        /// </summary>
        public VideoSetForm(BDRSeriesVideoOptions options, IAMNVR device)
            : this()
        {
            this.options = options;
            this.device = device;
        }
        #endregion


        #region Private Methods

        /// <summary>
        /// Fields are filled only when options were passed in. The device is then used without a
        /// null check.
        /// </summary>
        private void VideoSetForm_Load(object sender, EventArgs e)
        {
            if (this.options != null)
            {
                // Camera info is fetched only while the model is still empty, so reopening the
                // dialog does not query it again.
                if (string.IsNullOrEmpty(device.CamModel))
                    device.FillCamInfo();

                // Настройки отображения видеопотока
                gbVideoStreamSettings.Enabled = device.SpecialParams.StreamDisplayState.HasFlag(VideoStreamDisplayState.Enable);
                // Only the flags decide the choice. If neither AlwaysDisplay nor NotDisplay is
                // set, both stay unchecked and OK saves AlwaysDisplay.
                rbVideoAlwaysDisplay.Checked = device.SpecialParams.StreamDisplayState.HasFlag(VideoStreamDisplayState.Stretch);
                // These radio buttons share one group box, so checking one unchecks the other. If
                // both Stretch and Resize are set, NotDisplay ends up checked because it is
                // assigned last.
                rbVideoNotDisplay.Checked = device.SpecialParams.StreamDisplayState.HasFlag(VideoStreamDisplayState.Resize);

                // Настройки масштабирования
                gbScaleSettings.Enabled = device.SpecialParams.IsImageCropEnabled.HasFlag(ImageCrop.ImageCropSupported);
                // If neither Crop nor Field is set, both stay unchecked and OK saves Field.
                rbCrop.Checked = device.SpecialParams.IsImageCropEnabled.HasFlag(ImageCrop.Crop);
                // Same rule as above: with both Crop and Field set, Field wins because it is
                // assigned last.
                rbField.Checked = device.SpecialParams.IsImageCropEnabled.HasFlag(ImageCrop.Field);

                // Выключаем редактирование профилей
                profileSettings.Enabled = false;

                // Настройки профилей камеры
                profileSettings.MaxActiveProfileCount = device.Profiles.Count;

                profileSettings.NeedPriviosProfileActivate = true;
                // Draws the device's profiles with the current one selected. OK later reads
                // NewCurrentProfile and deviceProfiles back from this control.
                profileSettings.DrawProfileSettings(device.Profiles, device.Profiles.Current);
                profileSettings.IsEditEnable = false;

                // With this disabled, UDP can come only from stored options or the default, not
                // from a click.
                rbRtspUdp.Enabled = false;

                // A protocol other than TCP or UDP leaves both unchecked, and OK then saves UDP.
                rbRtspUdp.Checked = options.TransportProtocolType == NET_PROTOCOL_TYPE.UDP;
                // Example: a stored TCP checks rbRtspTcp and leaves rbRtspUdp unchecked.
                rbRtspTcp.Checked = options.TransportProtocolType == NET_PROTOCOL_TYPE.TCP;

            }
        }

        /// <summary>
        /// Values are written one by one. If a step throws, the earlier ones stay applied, the
        /// error is published and the dialog stays open.
        /// </summary>
        private void btOk_Click(object sender, EventArgs e)
        {
            try
            {
                // The whole flag value is replaced, so other bits read on load, such as Enable,
                // are not carried into the new value.
                device.SpecialParams.StreamDisplayState = rbVideoNotDisplay.Checked ? VideoStreamDisplayState.Resize : VideoStreamDisplayState.Stretch;
                // Likewise, ImageCropSupported is not part of the value written here.
                device.SpecialParams.IsImageCropEnabled = rbCrop.Checked ? ImageCrop.Crop : ImageCrop.Field;

                // This changes the same options object the caller passed in, which is then handed
                // to the save request.
                options.TransportProtocolType = rbRtspTcp.Checked ? NET_PROTOCOL_TYPE.TCP : NET_PROTOCOL_TYPE.UDP;

                // Current is assigned on the existing collection before the collection itself is
                // replaced by the control's list.
                device.Profiles.Current = profileSettings.NewCurrentProfile;
                device.Profiles = profileSettings.deviceProfiles;
                // This is set before the save request is raised.
                device.NeedReconnect = true; // После изменения настроек необходимо переподключить камеру

                // Passes the updated options to the base form's save request under the
                // video-options category.
                OnSaveSettingsNeeded(options, SettingsCategory.VideoOptions);
                // The dialog closes only after the save request returned without throwing.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Only the protocol choice is reset. The display and scale radio buttons keep whatever the
        /// user picked.
        /// </summary>
        private void btDefault_Click(object sender, EventArgs e)
        {
            // Unchecking TCP does not check UDP. With a UDP default both end up unchecked, and OK
            // saves UDP.
            rbRtspTcp.Checked = options.DefaultTransportProtocolType == NET_PROTOCOL_TYPE.TCP;
        }
        #endregion

        #region Designer

        /// <summary>
        /// Disposes the designer component container when called from Dispose rather than from a
        /// finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Applies localized resources to each control and wires the OK, Default and Load handlers.
        /// Cancel needs no handler: its DialogResult and the form's CancelButton close the dialog.
        /// AcceptButton makes Enter run btOk_Click.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VideoSetForm));
            this.btOk = new Button();
            this.btCancel = new Button();
            this.tcVideoSettings = new TabControl();
            this.tpBaseVideo = new TabPage();
            this.profileSettings = new ProfileSettings();
            this.groupBox2 = new GroupBox();
            this.rbRtspTcp = new RadioButton();
            this.rbRtspUdp = new RadioButton();
            this.gbScaleSettings = new GroupBox();
            this.rbField = new RadioButton();
            this.rbCrop = new RadioButton();
            this.gbVideoStreamSettings = new GroupBox();
            this.rbVideoNotDisplay = new RadioButton();
            this.rbVideoAlwaysDisplay = new RadioButton();
            this.btDefault = new Button();
            this.tcVideoSettings.SuspendLayout();
            this.tpBaseVideo.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.gbScaleSettings.SuspendLayout();
            this.gbVideoStreamSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // btOk
            // 
            resources.ApplyResources(this.btOk, "btOk");
            this.btOk.Name = "btOk";
            this.btOk.UseVisualStyleBackColor = true;
            this.btOk.Click += new EventHandler(this.btOk_Click);
            // 
            // btCancel
            // 
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.DialogResult = DialogResult.Cancel;
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // tcVideoSettings
            // 
            resources.ApplyResources(this.tcVideoSettings, "tcVideoSettings");
            this.tcVideoSettings.Controls.Add(this.tpBaseVideo);
            this.tcVideoSettings.Name = "tcVideoSettings";
            this.tcVideoSettings.SelectedIndex = 0;
            // 
            // tpBaseVideo
            // 
            resources.ApplyResources(this.tpBaseVideo, "tpBaseVideo");
            this.tpBaseVideo.BackColor = SystemColors.Control;
            this.tpBaseVideo.Controls.Add(this.profileSettings);
            this.tpBaseVideo.Controls.Add(this.groupBox2);
            this.tpBaseVideo.Controls.Add(this.gbScaleSettings);
            this.tpBaseVideo.Controls.Add(this.gbVideoStreamSettings);
            this.tpBaseVideo.Name = "tpBaseVideo";
            // 
            // profileSettings
            // 
            resources.ApplyResources(this.profileSettings, "profileSettings");
            this.profileSettings.IsAddButtonEnable = false;
            this.profileSettings.IsDelButtonEnable = false;
            this.profileSettings.IsEditEnable = false;
            this.profileSettings.MaxActiveProfileCount = 0;
            this.profileSettings.Name = "profileSettings";
            this.profileSettings.NeedPriviosProfileActivate = false;
            this.profileSettings.NewCurrentProfile = null;
            this.profileSettings.NonStandartProfileCombination = false;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.rbRtspTcp);
            this.groupBox2.Controls.Add(this.rbRtspUdp);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // rbRtspTcp
            // 
            resources.ApplyResources(this.rbRtspTcp, "rbRtspTcp");
            this.rbRtspTcp.Name = "rbRtspTcp";
            this.rbRtspTcp.TabStop = true;
            this.rbRtspTcp.UseVisualStyleBackColor = true;
            // 
            // rbRtspUdp
            // 
            resources.ApplyResources(this.rbRtspUdp, "rbRtspUdp");
            this.rbRtspUdp.Name = "rbRtspUdp";
            this.rbRtspUdp.TabStop = true;
            this.rbRtspUdp.UseVisualStyleBackColor = true;
            // 
            // gbScaleSettings
            // 
            resources.ApplyResources(this.gbScaleSettings, "gbScaleSettings");
            this.gbScaleSettings.Controls.Add(this.rbField);
            this.gbScaleSettings.Controls.Add(this.rbCrop);
            this.gbScaleSettings.Name = "gbScaleSettings";
            this.gbScaleSettings.TabStop = false;
            // 
            // rbField
            // 
            resources.ApplyResources(this.rbField, "rbField");
            this.rbField.Name = "rbField";
            this.rbField.UseVisualStyleBackColor = true;
            // 
            // rbCrop
            // 
            resources.ApplyResources(this.rbCrop, "rbCrop");
            this.rbCrop.Name = "rbCrop";
            this.rbCrop.UseVisualStyleBackColor = true;
            // 
            // gbVideoStreamSettings
            // 
            resources.ApplyResources(this.gbVideoStreamSettings, "gbVideoStreamSettings");
            this.gbVideoStreamSettings.Controls.Add(this.rbVideoNotDisplay);
            this.gbVideoStreamSettings.Controls.Add(this.rbVideoAlwaysDisplay);
            this.gbVideoStreamSettings.Name = "gbVideoStreamSettings";
            this.gbVideoStreamSettings.TabStop = false;
            // 
            // rbVideoNotDisplay
            // 
            resources.ApplyResources(this.rbVideoNotDisplay, "rbVideoNotDisplay");
            this.rbVideoNotDisplay.Name = "rbVideoNotDisplay";
            this.rbVideoNotDisplay.UseVisualStyleBackColor = true;
            // 
            // rbVideoAlwaysDisplay
            // 
            resources.ApplyResources(this.rbVideoAlwaysDisplay, "rbVideoAlwaysDisplay");
            this.rbVideoAlwaysDisplay.Name = "rbVideoAlwaysDisplay";
            this.rbVideoAlwaysDisplay.UseVisualStyleBackColor = true;
            // 
            // btDefault
            // 
            resources.ApplyResources(this.btDefault, "btDefault");
            this.btDefault.Name = "btDefault";
            this.btDefault.UseVisualStyleBackColor = true;
            this.btDefault.Click += new EventHandler(this.btDefault_Click);
            // 
            // VideoSetForm
            // 
            this.AcceptButton = this.btOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.tcVideoSettings);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOk);
            this.Controls.Add(this.btDefault);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VideoSetForm";
            this.Load += new EventHandler(this.VideoSetForm_Load);
            this.tcVideoSettings.ResumeLayout(false);
            this.tpBaseVideo.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.gbScaleSettings.ResumeLayout(false);
            this.gbScaleSettings.PerformLayout();
            this.gbVideoStreamSettings.ResumeLayout(false);
            this.gbVideoStreamSettings.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
