/*
 * Backs a tabbed settings dialog for a camera's video profiles, TV system, audio, washer and wiper
 * timing and three output contacts, and edits in place the BSeriesOptions object it is given.
 * Before the form loads, the caller sets the capability properties: coding parameters per TV
 * system, system options, washer limits, presets and contact defaults. The Load handler validates
 * them, fills in any missing current values and calls loadFormOptions, which copies the settings
 * into the controls while initMode keeps the change handlers quiet. After that, each handler
 * writes its edited value straight into BSeriesSettings, raises the matching Changed flag and
 * enables the Default button. The Default button resets only the visible tab, and OK passes
 * BSeriesSettings to OnSaveSettingsNeeded.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.BSeries.Support;
using Peldatro.Camera;
using Peldatro.CameraStream;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VideoSource;

namespace Peldatro.BSeries
{
    public partial class BSeriesVideoSettingsForm : BaseDeviceSettingsForm
    {
        #region Properties

        /// <summary>
        /// The settings object being edited. Every handler writes into it directly and the form
        /// keeps no separate copy. The ProfilesChanged, SystemOptionsChanged, WasherOptionsChanged
        /// and OutputContactProgramListChanged flags on it record which groups were touched.
        /// </summary>
        public BSeriesOptions BSeriesSettings { get; private set; }

        /// <summary>
        /// Limits, increments, defaults and Specified flags for the washer and wiper timings, all
        /// in milliseconds. Load requires it whenever BSeriesSettings.WasherConfiguration is set.
        /// </summary>
        public WasherConfigurationOptions WasherConfigurationOptions
        {
            get => washerConfigurationOptions;
            set { washerConfigurationOptions = value; }
        }

        /// <summary>
        /// Presets offered on the washer tab. Load replaces null with an empty list, and while the
        /// list is empty the washer cannot be switched on.
        /// </summary>
        public List<PresetDescription> PresetNameList
        {
            get => presetNameList;
            set { presetNameList = value; }
        }

        /// <summary>
        /// Passed to VideoCodingStandart.Distribute when the main profile's resolution is changed.
        /// </summary>
        public string Model { get; set; } = string.Empty;

        /// <summary>
        /// Profile shown first on the base video tab. If it is still null at Load, the first entry
        /// of BSeriesSettings.Profiles is used. After that the profile combo replaces it.
        /// </summary>
        public BSeriesProfile CurrentProfile
        {
            get => curProfile;
            set
            {
                curProfile = value;
            }
        }

        /// <summary>
        /// Main-profile resolution that decides which coding parameter entries apply to the
        /// non-main profiles. If it is null at Load, it takes the current profile's resolution.
        /// </summary>
        public VideoResolution CurrentMainProfileResolution
        {
            get => curMainProfileResolution;
            set { curMainProfileResolution = value; }
        }

        /// <summary>
        /// Capabilities for the TV system choice. When TVSystemSupported is set, splitting
        /// TVSystemAvailable on ';' gives the number of keys VideoCodingParameters must hold.
        /// </summary>
        public SystemOptionsStandart SystemOptionsParameters
        {
            get => systemOptionsParameters;
            set { systemOptionsParameters = value; }
        }

        /// <summary>
        /// Coding capabilities keyed by TV system. Each list entry ties a VideoCodingStandart to a
        /// ProfileIndex and a MainProfileResolution. changeProfilesOptions treats an entry with a
        /// null MainProfileResolution as matching any main resolution.
        /// </summary>
        public Dictionary<TVSystem, List<VcsListItem>> VideoCodingParameters
        {
            get => videoCodingParams;
            set { videoCodingParams = value; }
        }

        /// <summary>
        /// Coding capabilities of the profile currently shown. They decide which panels are
        /// visible, what each combo lists and the numeric ranges. If this is null at Load, the
        /// first entry for default(TVSystem) is used.
        /// </summary>
        public VideoCodingStandart CurentVideoCodingParameters
        {
            get => curVideoCodingParams;
            set { curVideoCodingParams = value; }
        }

        /// <summary>
        /// Default type, title and flags for each output contact number. The Default button uses
        /// them on the contacts tab.
        /// </summary>
        public OutputContactProgramStandart[] OutputContactProgramParams
        {
            get => outputContactProgramParams;
            set { outputContactProgramParams = value; }
        }

        /// <summary>
        /// Both constructors set this to true. While it is true, CBR moves the profile's Quality
        /// value to the deviation combo and the encoder mode panel stays hidden.
        /// </summary>
        public bool IsMegaPixelCamera
        {
            get => isMegaPixelCamera;
            set { isMegaPixelCamera = value; }
        }

        /// <summary>
        /// When false, the audio on/off panel stays hidden even if the settings mark it visible.
        /// </summary>
        public bool AllowedChangeAudioOn { get; set; } = true;

        #endregion Properties

        #region Fields

        private List<PresetDescription> presetNameList = null;
        private BSeriesProfile curProfile = null;
        private VideoResolution curMainProfileResolution = null;
        private SystemOptionsStandart systemOptionsParameters = null;

        //Нужно брать только параметры профиля который, совпадает с текущим основным TV системой.
        private Dictionary<TVSystem, List<VcsListItem>> videoCodingParams = null;

        private VideoCodingStandart curVideoCodingParams = null;

        private OutputContactProgramStandart[] outputContactProgramParams = null;
        private bool isMegaPixelCamera = false;
        /// <summary>
        /// True while code fills controls. Each change handler returns at once while it is set, so
        /// selections made by code are not written back as user edits and raise no Changed flags.
        /// The washer active handler stores its state before it checks this flag.
        /// </summary>
        private bool initMode = false;
        /// <summary>
        /// Re-entry guard for washerActiveComboBox_CheckedChanged. That handler can uncheck its own
        /// box, which raises the event again.
        /// </summary>
        private bool activeComboBoxMode = false;
        private WasherConfigurationOptions washerConfigurationOptions = null;

        #endregion Fields

        #region Form events

        /// <summary>
        /// Keeps the reference to config rather than a copy, so every edit made in the form lands
        /// in the caller's object.
        /// </summary>
        public BSeriesVideoSettingsForm(BSeriesOptions config)
        {
            InitializeComponent();

            //Device profiles
            BSeriesSettings = config;

            Icon = OEMResources.Items.FormIcon;

            // The IsMegaPixelCamera setter can change this mode before the form loads.
            isMegaPixelCamera = true;
        }

        /// <summary>
        /// Same control setup and megapixel mode as the other constructor, but BSeriesSettings is
        /// not assigned.
        /// </summary>
        public BSeriesVideoSettingsForm()
        {
            InitializeComponent();

            Icon = OEMResources.Items.FormIcon;

            isMegaPixelCamera = true;
        }

        //Настраиваем элементы формы
        void regulateReadOnlyControls()
        {
            // Applies the base form's ReadOnly state before the values are loaded. The profile
            // combo and the tabs stay usable, so every profile can still be viewed.
            tvSystemPanel.Enabled = !ReadOnly;
            videoSettingsFLP.Enabled = !ReadOnly;

            audioSettingsGroupBox.Enabled = !ReadOnly;

            washerTLP.Enabled = !ReadOnly;

            defaultButton.Enabled = !ReadOnly;
        }

        #endregion Form events

        #region Functions

        //Настраиваем контролы для параметров RateControl:
        // VBR - ставим visible для контрола качества
        // CBR - ставим visible для контрола девиации
        Tuple<Control, bool> rateControlSettingsForVideoFormat(VideoSource.RateControl rateControl)
        {
            // Starts as the quality panel paired with QualitySupported. Only a megapixel camera in
            // CBR swaps in the deviation panel with DeviationSupported. The caller sets
            // Item1.Visible from Item2, or to false for MJPEG.
            var controlRateControlSettings = new Tuple<Control, bool>(qualityPanel,
                                                                   curVideoCodingParams.QualitySupported);

            if (isMegaPixelCamera)
            {
                if (rateControl == VideoSource.RateControl.CBR)
                {
                    controlRateControlSettings = new Tuple<Control, bool>(deviationPanel,
                                                   curVideoCodingParams.DeviationSupported);
                }
            }

            return controlRateControlSettings;
        }

        void enableSettingsForRateControl(VideoSource.RateControl rateControl, out bool isQuality)
        {
            // isQuality tells the caller which combo holds the profile's Quality index, and it is
            // false only for CBR on a megapixel camera. For a megapixel camera with any rate
            // control other than VBR or CBR, neither panel's visibility is changed and isQuality
            // stays true.
            isQuality = true;

            if (isMegaPixelCamera)
            {
                switch (rateControl)
                {
                    case VideoSource.RateControl.VBR:
                        qualityPanel.Visible = curVideoCodingParams.QualitySupported;
                        deviationPanel.Visible = false;
                        break;
                    case VideoSource.RateControl.CBR:
                        deviationPanel.Visible = curVideoCodingParams.DeviationSupported;
                        qualityPanel.Visible = false;
                        isQuality = false;
                        break;
                }
            }
            else
            {
                // A non-megapixel camera always uses the quality combo, whatever the rate control.
                qualityPanel.Visible = curVideoCodingParams.QualitySupported;
                deviationPanel.Visible = false;
            }
        }

        //Получаем кодирующие параметры для конкретного профиля согласно основной TV системе
        VideoCodingStandart getCurrentVideoCodingParams(int indexProfile, TVSystem tvSystem)
        {
            // The main profile's entry is looked up first, because entries for the other profiles
            // are keyed by the main resolution. First throws InvalidOperationException when no
            // entry matches, both here and in the lookup below.
            if (videoCodingParams.ContainsKey(tvSystem))
            {
                int mainProfileIndex = int.Parse(ProfileInfo.DefaultProfileKey);

                VideoCodingStandart mainVc =
                        videoCodingParams[tvSystem].Where(item => item.ProfileIndex == mainProfileIndex)
                                                   .Select(item => item.VideoCodingStandart)
                                                   .First();

                if (indexProfile == mainProfileIndex)
                {
                    return mainVc;
                }
                else
                {
                    string[] ResolMain = mainVc.ResolutionAvailable.Split(';');

                    // If the remembered main resolution is not offered by the main profile, it is
                    // reset to the default. For example, a list of "1920x1080;1280x720" with
                    // ResolutionDefault 0 gives 1920x1080, and the lookup below then uses that.
                    if (!ResolMain.Contains(curMainProfileResolution.Representation))
                    {
                        curMainProfileResolution = new VideoResolution(ResolMain[mainVc.ResolutionDefault]);
                    }

                    // A non-main profile's parameters must match both its index and the main
                    // resolution that is now in effect.
                    return videoCodingParams[tvSystem].Where(item => item.ProfileIndex == indexProfile &&
                                                             item.MainProfileResolution == curMainProfileResolution)
                                                             .Select(item => item.VideoCodingStandart)
                                                             .First();
                }
            }
            else
            {
                // A TV system with no coding parameters raises NotSupportedException carrying the
                // system's name.
                throw new NotSupportedException(tvSystem.GetName());
            }
        }

        /// <summary>
        /// These helpers compare combo text with StreamFormat GetName strings. A name in
        /// VideoFormatAvailable that differs from GetName is not recognised as any format.
        /// </summary>
        bool isVideoFormatH264(string value)
        {
            return value == StreamFormat.H264.GetName();
        }

        bool isVideoFormatH265(string value)
        {
            return value == StreamFormat.H265.GetName();
        }

        bool isVideoFormatMJPEG(string value)
        {
            return value == StreamFormat.MJPEG.GetName();
        }

        bool isVideoFormatH26x(string value)
        {
            return value == StreamFormat.H264.GetName() ||
                   value == StreamFormat.H265.GetName();
        }

        void loadSamplingRate()
        {
            // Rebuilds the list from the settings each time it runs, because
            // audioFormatComboBox_SelectionChange calls it after AudioFormat changes. The items
            // are LocalizedName values and the selection uses ValueIndex, so the order of Range
            // and the index must agree.
            if (BSeriesSettings.AudioSettings.SampleRate.Visible)
            {
                samplingRatePanel.Visible = true;
                samplingRateComboBox.Items.Clear();
                samplingRateComboBox.Items.AddRange(BSeriesSettings.AudioSettings.SampleRate.Range
                                                                                            .Select(value => value.LocalizedName)
                                                                                            .ToArray());
                // Outside initMode this raises samplingRateComboBox_SelectionChange, which parses
                // the item text with Convert.ToInt32. The localized names must therefore be plain
                // numbers.
                samplingRateComboBox.SelectedIndex = BSeriesSettings.AudioSettings.SampleRate.ValueIndex;
            }
            else
            {
                samplingRatePanel.Visible = false;
            }
        }

        #endregion Functions

        #region Default functions

        void defaultSystemOptions()
        {
            // Changing SelectedIndex raises tvSystemComboBox_SelectionChange, which reloads the
            // coding parameters for the current profile and rechecks every profile.
            // SystemOptionsChanged is set even when the index was already the default.
            if (systemOptionsParameters != null && ReadOnly == false)
            {
                if (systemOptionsParameters.TVSystemSupported)
                {
                    tvSystemComboBox.SelectedIndex = systemOptionsParameters.TVSystemDefault;
                }

                BSeriesSettings.SystemOptionsChanged = true;
            }
        }

        void defaultVideoOptions()
        {
            if (ReadOnly)
            {
                return;
            }

            if (curVideoCodingParams != null)
            {
                // Each assignment below runs the control's change handler, since initMode is false
                // here. Each default therefore reaches curProfile by the same path as a user edit,
                // in this order: format, resolution, rate control, quality, bitrate, frame rate,
                // key interval.
                if (curVideoCodingParams.VideoFormatSupported)
                {
                    videoFormatComboBox.SelectedIndex = curVideoCodingParams.VideoFormatDefault;
                }

                if (curVideoCodingParams.ResolutionSupported)
                {
                    resolutionComboBox.SelectedIndex = curVideoCodingParams.ResolutionDefault;
                }

                if (curVideoCodingParams.RateControlSupported)
                {
                    rateControlComboBox.SelectedIndex = curVideoCodingParams.RateControlDefault;
                }

                if (curVideoCodingParams.QualitySupported)
                {
                    // Rate control was set just above, so this reads the profile value its handler
                    // left. On a megapixel camera in CBR, the Quality index is shown by the
                    // deviation combo, so the quality default goes there.
                    if (isMegaPixelCamera && curProfile.ProfileOptions.RateControl == VideoSource.RateControl.CBR)
                    {
                        deviationComboBox.SelectedIndex = curVideoCodingParams.QualityDefault;
                    }
                    else
                    {
                        qualityComboBox.SelectedIndex = curVideoCodingParams.QualityDefault;
                    }
                }

                if (curVideoCodingParams.BitrateSupported)
                {
                    videoBitrateNUD.SetValueIfValid(curVideoCodingParams.BitrateDefault);
                }

                if (curVideoCodingParams.FramerateSupported)
                {
                    frameRateNUD.SetValueIfValid(curVideoCodingParams.FramerateDefault);
                }

                if (curVideoCodingParams.KeyIntervalSupported)
                {
                    iFrameRateNUD.SetValueIfValid(curVideoCodingParams.KeyIntervalDefault);
                }

                // Raised whenever coding parameters exist, whether or not any value actually
                // differed from its default.
                BSeriesSettings.ProfilesChanged = true;
            }
        }

        void defaultAudioOptions()
        {
            if (ReadOnly)
            {
                return;
            }

            // Reset runs first so the controls below are filled from the settings' own defaults.
            // Only visible items are pushed into controls, and their handlers write the same
            // values back.
            BSeriesSettings.AudioSettings.Reset();

            if (BSeriesSettings.AudioSettings.AudioOn.Visible)
            {
                audioOnCheckBox.Checked = BSeriesSettings.AudioSettings.AudioOn.Value;
            }

            if (BSeriesSettings.AudioSettings.AudioSource.Visible)
            {
                sourceComboBox.SelectedIndex = BSeriesSettings.AudioSettings.AudioSource.ValueIndex;
            }

            if (BSeriesSettings.AudioSettings.AudioCodec.Visible)
            {
                audioFormatComboBox.SelectedIndex = BSeriesSettings.AudioSettings.AudioCodec.ValueIndex;
            }

            if (BSeriesSettings.AudioSettings.Bitrate.Visible)
            {
                audioBitrateComboBox.SelectedIndex = BSeriesSettings.AudioSettings.Bitrate.ValueIndex;
            }

            if (BSeriesSettings.AudioSettings.SampleRate.Visible)
            {
                samplingRateComboBox.SelectedIndex = BSeriesSettings.AudioSettings.SampleRate.ValueIndex;
            }

            if (BSeriesSettings.AudioSettings.AudioInputGain.Visible)
            {
                audioInVolumeNUD.SetValueIfValid(BSeriesSettings.AudioSettings.AudioInputGain.Value);
            }

            if (BSeriesSettings.AudioSettings.AudioOutputGain.Visible)
            {
                audioOutVolumeNUD.SetValueIfValid(BSeriesSettings.AudioSettings.AudioOutputGain.Value);
            }

            if (BSeriesSettings.AudioSettings.TalkInputGain.Visible)
            {
                talkInVolumeNUD.SetValueIfValid(BSeriesSettings.AudioSettings.TalkInputGain.Value);
            }

            if (BSeriesSettings.AudioSettings.TalkOutputGain.Visible)
            {
                talkOutVolumeNUD.SetValueIfValid(BSeriesSettings.AudioSettings.TalkOutputGain.Value);
            }

            // Only the current state changes here. The Deselected handler stores it into the
            // per-tab array when the user leaves the tab.
            defaultButton.Enabled = false;
        }

        void defaultWasherOptions()
        {
            if (ReadOnly)
            {
                return;
            }

            if (washerConfigurationOptions != null)
            {
                // Defaults are held in milliseconds while the controls show seconds to one
                // decimal. Casting to decimal before dividing keeps the fraction, so 2500 ms
                // becomes 2.5 rather than 2.
                washerDelayNUD.SetValueIfValid((decimal)washerConfigurationOptions.WasherDelayDefault / 1000);
                washerDurationNUD.SetValueIfValid((decimal)washerConfigurationOptions.WasherDurationDefault / 1000);
                // The washer count is a plain number, so it is not scaled.
                washerNumberNUD.SetValueIfValid(washerConfigurationOptions.WasherQuantoDefault);
                washerIntervalNUD.SetValueIfValid((decimal)washerConfigurationOptions.WasherIntervalDefault / 1000);

                wiperDelayNUD.SetValueIfValid((decimal)washerConfigurationOptions.BrushDelayDefault / 1000);
                wiperDurationNUD.SetValueIfValid((decimal)washerConfigurationOptions.BrushDurationDefault / 1000);

                // Unchecking raises washerActiveComboBox_CheckedChanged, which disables the
                // options panel and marks the washer options as changed.
                washerActiveComboBox.Checked = false;

                BSeriesSettings.WasherOptionsChanged = true;
            }
        }

        void defaultOutputContactsOptions()
        {
            if (outputContactProgramParams != null)
            {
                // Each of the three contact controls is matched to a default entry by
                // NumberContact, and a control with no entry keeps its values. Setting the
                // properties raises the control's change events, whose handlers copy the values
                // into OutputContactProgramList.
                OutputContactControl[] outputContacts = GetOutputContactControls();

                for (int iContact = 0; iContact < outputContacts.Length; iContact++)
                {
                    var contactProgramParams =
                            outputContactProgramParams.FirstOrDefault(item => item.NumberContact == outputContacts[iContact].NumberContact);

                    if (contactProgramParams != null)
                    {
                        outputContacts[iContact].TypeContact = contactProgramParams.TypeContactDefault;
                        outputContacts[iContact].TitleContact = contactProgramParams.TitleDefault;
                        outputContacts[iContact].EnabledContact = contactProgramParams.EnabledDefault;
                        outputContacts[iContact].ConfirmClosureContact = contactProgramParams.ConfirmClosureDefault;
                    }
                }

                BSeriesSettings.OutputContactProgramListChanged = true;
            }
        }

        #endregion Default functions

        #region Base events

        private void videoSetForm_Load(object sender, EventArgs e)
        {
            // Validation runs before any control is touched. Each missing input raises
            // ArgumentNullException, which is not caught in this handler.
            if (BSeriesSettings.Profiles == null || BSeriesSettings.Profiles.Count == 0)
            {
                throw new ArgumentNullException("Profiles");
            }

            if (BSeriesSettings.SystemOptions != null && systemOptionsParameters == null)
            {
                throw new ArgumentNullException("SystemOptionsParameters ");
            }

            // One TV system is assumed when the camera offers no choice. With a choice, the count
            // is the number of ';'-separated names, so two names give 2, and videoCodingParams
            // must then hold exactly two keys.
            int systemStandartCount = 1;

            if (systemOptionsParameters != null && systemOptionsParameters.TVSystemSupported)
            {
                systemStandartCount = systemOptionsParameters.TVSystemAvailable.Split(';').Length;
            }

            if (videoCodingParams == null || videoCodingParams.Count == 0 ||
                systemStandartCount != videoCodingParams.Count)
            {
                throw new ArgumentNullException("VideoCodingParameters");
            }

            if (BSeriesSettings.OutputContactProgramList != null && outputContactProgramParams == null)
            {
                throw new ArgumentNullException("OutputContactProgramParams");
            }

            if (BSeriesSettings.WasherConfiguration != null && washerConfigurationOptions == null)
            {
                throw new ArgumentNullException("WasherConfigurationOptions");
            }

            // Missing current values are filled in order of dependence: the preset list, then the
            // profile, then the main resolution taken from that profile, then the coding
            // parameters.
            if (presetNameList == null)
            {
                presetNameList = new List<PresetDescription>();
            }
            if (curProfile == null)
            {
                curProfile = (BSeriesProfile)BSeriesSettings.Profiles.FirstOrDefault();
            }
            if (curMainProfileResolution == null)
            {
                curMainProfileResolution = curProfile.ProfileOptions.Resolution;
            }
            if (curVideoCodingParams == null)
            {
                // default(TVSystem) is the enum's zero value. If the dictionary has no such key,
                // the indexer throws KeyNotFoundException.
                curVideoCodingParams = videoCodingParams[default(TVSystem)].FirstOrDefault().VideoCodingStandart;
            }

            regulateReadOnlyControls();

            // Read-only state is applied before the values are loaded.
            loadFormOptions();
        }

        #endregion Base events

        #region Change options

        void changeProfilesOptions(TVSystem tvSystem)
        {
            try
            {
                // Runs after a TV system change. It checks every profile against the new system's
                // limits, stores corrections in the profiles, and refreshes the resolution and
                // frame rate controls of the current profile only.
                initMode = true;

                // newResolution is the current profile's default resolution under the parameters
                // computed for the new system. For example, ResolutionAvailable
                // "1920x1080;1280x720" with ResolutionDefault 1 gives 1280x720. It is used only
                // when the new system has no entry for the remembered main resolution.
                VideoResolution newResolution =
                          new VideoResolution(curVideoCodingParams.ResolutionAvailable.Split(';')[curVideoCodingParams.ResolutionDefault]);

                List<VideoCodingStandart> vcsList;

                if (videoCodingParams.ContainsKey(tvSystem))
                {
                    VideoResolution mainResolution =
                          videoCodingParams[tvSystem].Any(item => item.MainProfileResolution == curMainProfileResolution) ? curMainProfileResolution : newResolution;

                    // An entry is kept if it has no main resolution or is tied to the chosen one,
                    // so each profile should be left with exactly one entry.
                    vcsList = videoCodingParams[tvSystem].Where(item => item.MainProfileResolution == null ||
                                                                        item.MainProfileResolution == mainResolution)
                                                         .Select(item => item.VideoCodingStandart)
                                                         .ToList();
                }
                else
                {
                    throw new NotSupportedException(tvSystem.GetName());
                }

                // vcsList[i] is read as the parameters of profile i, so the filtered list must
                // hold one entry per profile, in profile order. An index past its end throws, the
                // catch below publishes the error, and the remaining profiles are not checked.
                for (int i = 0; i < BSeriesSettings.Profiles.Count; i++)
                {
                    VideoCodingStandart v = vcsList[i];
                    BSeriesProfile p = (BSeriesProfile)BSeriesSettings.Profiles[i];

                    if (p.Name == curProfile.Name)
                    {
                        resolutionPanel.Visible = v.ResolutionSupported;
                    }

                    if (v.ResolutionSupported)
                    {
                        string[] s = v.ResolutionAvailable.Split(';');

                        // A stored resolution the new system does not offer falls back to the
                        // entry at ResolutionDefault and marks the profiles as changed.
                        if (!s.Contains(p.ProfileOptions.ResolutionRepresentation))
                        {
                            p.ProfileOptions.ResolutionRepresentation = s[v.ResolutionDefault];

                            BSeriesSettings.ProfilesChanged = true;
                        }

                        if (p.Name == curProfile.Name)
                        {
                            resolutionComboBox.Items.Clear();
                            resolutionComboBox.Items.AddRange(s);

                            // initMode is true here, so selecting the item does not run
                            // resolutionComboBox_SelectionChange.
                            resolutionComboBox.SelectedItem = p.ProfileOptions.ResolutionRepresentation;
                        }
                    }

                    if (p.Name == curProfile.Name)
                    {
                        frameRatePanel.Visible = v.FramerateSupported;
                    }

                    if (v.FramerateSupported)
                    {
                        // Only a frame rate above the new maximum is replaced by the default. A
                        // value below FramerateMin is left as stored.
                        if (p.ProfileOptions.FrameRate > v.FramerateMax)
                        {
                            p.ProfileOptions.FrameRate = v.FramerateDefault;

                            BSeriesSettings.ProfilesChanged = true;
                        }

                        if (p.Name == curProfile.Name)
                        {
                            // NumericUpDown moves Value into a new Minimum..Maximum range and
                            // raises ValueChanged. Because initMode is set, that clamping is not
                            // written back to the profile through frameRateNUD_ValueChanged.
                            frameRateNUD.Minimum = v.FramerateMin;
                            frameRateNUD.Maximum = v.FramerateMax;

                            frameRateNUD.SetValueIfValid((int)p.ProfileOptions.FrameRate);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are published and swallowed. The finally block clears initMode so later
                // user edits are still recorded.
                ExceptionManager.Publish(ex);
            }
            finally
            {
                initMode = false;
            }
        }

        void loadProfileOptions()
        {
            try
            {
                // Rebuilds every control on the base video tab for curProfile from
                // curVideoCodingParams. The video format is filled first because the I-frame, rate
                // control and quality panels read their visibility from the selected format.
                initMode = true;

                //Video format
                videoFormatPanel.Visible = curVideoCodingParams.VideoFormatSupported;

                if (curVideoCodingParams.VideoFormatSupported)
                {
                    videoFormatComboBox.Items.Clear();
                    var videoFormats = curVideoCodingParams.VideoFormatAvailable.Split(';');

                    videoFormatComboBox.Items.AddRange(videoFormats);

                    // Selected by name, so the name of the profile's format must appear in
                    // VideoFormatAvailable.
                    videoFormatComboBox.SelectedItem = curProfile.ProfileOptions.VideoFormat.GetName();
                }

                // The H.264 profile panel is always hidden, and nothing in this form fills its
                // combo.
                h264ProfilePanel.Visible = false;

                //Resolution
                resolutionPanel.Visible = curVideoCodingParams.ResolutionSupported;

                if (curVideoCodingParams.ResolutionSupported)
                {
                    var resolutions = curVideoCodingParams.ResolutionAvailable.Split(';');

                    // A stored resolution not in the current list is replaced by the default one,
                    // and the profiles are marked changed.
                    if (!resolutions.Contains(curProfile.ProfileOptions.ResolutionRepresentation))
                    {
                        curProfile.ProfileOptions.ResolutionRepresentation = resolutions[curVideoCodingParams.ResolutionDefault];

                        BSeriesSettings.ProfilesChanged = true;
                    }

                    resolutionComboBox.Items.Clear();
                    resolutionComboBox.Items.AddRange(resolutions);

                    resolutionComboBox.SelectedItem = curProfile.ProfileOptions.ResolutionRepresentation;
                }

                //Frame rate
                frameRatePanel.Visible = curVideoCodingParams.FramerateSupported;

                if (curVideoCodingParams.FramerateSupported)
                {
                    if (curProfile.ProfileOptions.FrameRate > curVideoCodingParams.FramerateMax)
                    {
                        curProfile.ProfileOptions.FrameRate = curVideoCodingParams.FramerateDefault;

                        BSeriesSettings.ProfilesChanged = true;
                    }

                    frameRateNUD.Minimum = curVideoCodingParams.FramerateMin;
                    frameRateNUD.Maximum = curVideoCodingParams.FramerateMax;

                    frameRateNUD.SetValueIfValid((int)curProfile.ProfileOptions.FrameRate);
                }

                //I-frame rate
                if (curVideoCodingParams.KeyIntervalSupported)
                {
                    if (curVideoCodingParams.VideoFormatSupported)
                    {
                        // When the camera has no format choice, this panel's visibility is left as
                        // it was.
                        iFrameRatePanel.Visible = isVideoFormatH26x(videoFormatComboBox.SelectedItem.ToString());
                    }

                    iFrameRateNUD.Minimum = curVideoCodingParams.KeyIntervalMin;
                    iFrameRateNUD.Maximum = curVideoCodingParams.KeyIntervalMax;

                    // A stored key interval outside the new range is replaced, in both the profile
                    // and the control, by KeyIntervalDefault cast to uint, and the change is
                    // flagged.
                    if (iFrameRateNUD.IsValueValid(curProfile.ProfileOptions.KeyInterval))
                    {
                        iFrameRateNUD.Value = curProfile.ProfileOptions.KeyInterval;
                    }
                    else
                    {
                        iFrameRateNUD.Value = curProfile.ProfileOptions.KeyInterval = (uint)curVideoCodingParams.KeyIntervalDefault;

                        BSeriesSettings.ProfilesChanged = true;
                    }
                }
                else
                {
                    iFrameRatePanel.Visible = false;
                }

                //Rate Control
                if (curVideoCodingParams.RateControlSupported)
                {
                    if (curVideoCodingParams.VideoFormatSupported)
                    {
                        rateControlPanel.Visible = isVideoFormatH26x(videoFormatComboBox.SelectedItem.ToString());
                    }

                    rateControlComboBox.Items.Clear();
                    var rateControls = curVideoCodingParams.RateControlAvailable.Split(';');

                    rateControlComboBox.Items.AddRange(rateControls);

                    // Selected by the rate control's GetName, which must match a name in
                    // RateControlAvailable.
                    rateControlComboBox.SelectedItem = curProfile.ProfileOptions.RateControl.GetName();
                }
                else
                {
                    rateControlPanel.Visible = false;
                }

                //Bitrate
                bitratePanel.Visible = curVideoCodingParams.BitrateSupported;

                if (curVideoCodingParams.BitrateSupported)
                {
                    videoBitrateNUD.Minimum = curVideoCodingParams.BitrateMin;
                    videoBitrateNUD.Maximum = curVideoCodingParams.BitrateMax;

                    videoBitrateNUD.SetValueIfValid((decimal)curProfile.ProfileOptions.Bitrate);
                }

                //Quality
                bool isQuality;

                // enableSettingsForRateControl decides which of the two combos represents Quality.
                // Both lists are refilled every time, so a later rate control switch finds both
                // populated.
                enableSettingsForRateControl(curProfile.ProfileOptions.RateControl, out isQuality);

                qualityComboBox.Items.Clear();
                var arrQuality = curVideoCodingParams.QualityAvailable.Split(';');

                qualityComboBox.Items.AddRange(arrQuality);

                deviationComboBox.Items.Clear();
                var arrDeviation = curVideoCodingParams.DeviationAvailable.Split(';');

                deviationComboBox.Items.AddRange(arrDeviation);

                if (isQuality)
                {
                    if (curVideoCodingParams.QualitySupported)
                    {
                        // Quality is used directly as a list index, so Quality 2 selects the third
                        // entry.
                        qualityComboBox.SelectedIndex = Convert.ToInt32(curProfile.ProfileOptions.Quality);

                        if (curVideoCodingParams.VideoFormatSupported)
                        {
                            qualityPanel.Visible = isVideoFormatH26x(videoFormatComboBox.SelectedItem.ToString());
                        }
                    }
                }
                else
                {
                    if (curVideoCodingParams.DeviationSupported)
                    {
                        deviationComboBox.SelectedIndex = Convert.ToInt32(curProfile.ProfileOptions.Quality);

                        if (curVideoCodingParams.VideoFormatSupported)
                        {
                            deviationPanel.Visible = isVideoFormatH26x(videoFormatComboBox.SelectedItem.ToString());
                        }
                    }
                }

                //EncoderMode
                if (isMegaPixelCamera)
                {
                    encoderModePanel.Visible = false;
                }
                else
                {
                    encoderModePanel.Visible = true;

                    encoderModeComboBox.Items.Clear();

                    // Items are added in enum declaration order and selected with BitflowType as
                    // an index. BitflowType must therefore equal the position of its mode within
                    // EncoderMode.
                    foreach (EncoderMode item in Enum.GetValues(typeof(EncoderMode)))
                    {
                        encoderModeComboBox.Items.Add(item.GetName());
                    }

                    encoderModeComboBox.SelectedIndex = (int)curProfile.ProfileOptions.BitflowType;
                }

                // Cleared here and again in finally. loadFormOptions sets it back to true after
                // calling this method.
                initMode = false;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            finally
            {
                initMode = false;
            }
        }

        //Обновляем видимость элементов формы согласно параметрам камеры.
        void updateVisibleControls()
        {
            //------------При первом запуске------------
            //Добавляем и удаляем табы согласно возможностям камеры.
            videoSettingsTabControl.Controls.Clear();

            // The tab set is rebuilt on every call: base video always, and each other tab only
            // when the settings carry its section. Tab indices therefore differ from camera to
            // camera.
            videoSettingsTabControl.Controls.Add(baseVideoTabPage);

            if (BSeriesSettings.AudioSettings != null)
            {
                videoSettingsTabControl.Controls.Add(aditionalTabPage);
            }

            if (BSeriesSettings.WasherConfiguration != null)
            {
                videoSettingsTabControl.Controls.Add(watcherTabPage);
            }

            if (BSeriesSettings.OutputContactProgramList != null && BSeriesSettings.OutputContactProgramList.Length > 0)
            {
                videoSettingsTabControl.Controls.Add(outputContactsTabPage);
            }

            //Устанавливаем по умолчанию первый таб в контроле videoSettingsTabControl.
            videoSettingsTabControl.SelectedIndex = 0;

            //Отображаем комбо выбора профиля только в том случае, если их больше одного.
            profilePanel.Enabled = BSeriesSettings.Profiles != null && BSeriesSettings.Profiles.Count > 1;

            // The array is sized after the tabs are added, so its indices match TabPageIndex.
            // Every tab starts with the Default button enabled, and the Selected and Deselected
            // handlers read and write these per-tab states.
            defaultButton.Enabled = true;

            bool[] tabStates = new bool[videoSettingsTabControl.TabCount];

            for (int iTab = 0; iTab < tabStates.Length; iTab++)
            {
                tabStates[iTab] = defaultButton.Enabled;
            }

            defaultButton.Tag = tabStates;
        }

        void loadFormOptions()
        {
            try
            {
                // Fills the tabs in this order: TV system, profiles, audio, washer, contacts. It
                // then rebuilds the tab set.
                initMode = true;

                //TV system
                if (BSeriesSettings.SystemOptions != null)
                {
                    tvSystemPanel.Visible = systemOptionsParameters.TVSystemSupported;

                    if (systemOptionsParameters.TVSystemSupported)
                    {
                        tvSystemComboBox.Items.Clear();

                        var tvSystems = systemOptionsParameters.TVSystemAvailable.Split(';');

                        tvSystemComboBox.Items.AddRange(tvSystems);

                        // Selected by name, so the current system's GetName must be one of the
                        // available names.
                        tvSystemComboBox.SelectedItem = BSeriesSettings.SystemOptions.SysStandart.GetName();
                    }
                }

                //Video profile
                if (BSeriesSettings.Profiles != null && BSeriesSettings.Profiles.Count > 0)
                {
                    profileComboBox.Items.Clear();

                    foreach (VideoProfileInfo item in BSeriesSettings.Profiles)
                    {
                        profileComboBox.Items.Add(item.Name);
                    }

                    // initMode is set, so selecting by name does not run
                    // profileComboBox_SelectionChange, and curVideoCodingParams stays as Load or
                    // the caller left it.
                    profileComboBox.SelectedItem = curProfile.Name;

                    loadProfileOptions();

                    // loadProfileOptions clears initMode when it exits, so the flag is set again
                    // before the audio, washer and contact controls are filled.
                    initMode = true;
                }

                //AudioSettings
                if (BSeriesSettings.AudioSettings != null)
                {
                    // The panel is hidden when the settings hide the item or when
                    // AllowedChangeAudioOn is false.
                    if (!BSeriesSettings.AudioSettings.AudioOn.Visible || !AllowedChangeAudioOn)
                    {
                        audioOnPanel.Visible = false;
                    }
                    else
                    {
                        audioOnPanel.Visible = true;

                        audioOnCheckBox.Checked = BSeriesSettings.AudioSettings.AudioOn.Value;
                    }

                    if (!BSeriesSettings.AudioSettings.AudioCodec.Visible)
                    {
                        audioFormatPanel.Visible = false;
                    }
                    else
                    {
                        audioFormatPanel.Visible = true;

                        audioFormatComboBox.Items.Clear();
                        audioFormatComboBox.Items.AddRange(BSeriesSettings.AudioSettings.AudioCodec.Range
                                                                                                    .Select(value => value.LocalizedName)
                                                                                                    .ToArray());
                        // Items are LocalizedName values in Range order, and the selection is by
                        // ValueIndex.
                        audioFormatComboBox.SelectedIndex = BSeriesSettings.AudioSettings.AudioCodec.ValueIndex;
                    }

                    if (!BSeriesSettings.AudioSettings.AudioSource.Visible)
                    {
                        sourcePanel.Visible = false;
                    }
                    else
                    {
                        sourcePanel.Visible = true;

                        sourceComboBox.Items.Clear();
                        sourceComboBox.Items.AddRange(BSeriesSettings.AudioSettings.AudioSource.Range
                                                                                               .Select(value => value.LocalizedName)
                                                                                               .ToArray());
                        sourceComboBox.SelectedIndex = BSeriesSettings.AudioSettings.AudioSource.ValueIndex;
                    }

                    loadSamplingRate();

                    if (!BSeriesSettings.AudioSettings.Bitrate.Visible)
                    {
                        audioBitratePanel.Visible = false;
                    }
                    else
                    {
                        audioBitratePanel.Visible = true;

                        audioBitrateComboBox.Items.Clear();
                        audioBitrateComboBox.Items.AddRange(BSeriesSettings.AudioSettings.Bitrate.Range
                                                                                                 .Select(value => value.LocalizedName)
                                                                                                 .ToArray());
                        audioBitrateComboBox.SelectedIndex = BSeriesSettings.AudioSettings.Bitrate.ValueIndex;
                    }

                    if (!BSeriesSettings.AudioSettings.AudioInputGain.Visible)
                    {
                        audioInVolumePanel.Visible = false;
                    }
                    else
                    {
                        audioInVolumePanel.Visible = true;

                        // The gain range is set from the settings before the value, so the control
                        // does not clamp a value that is valid under the camera's own limits.
                        audioInVolumeNUD.Minimum = BSeriesSettings.AudioSettings.AudioInputGain.Minimum;
                        audioInVolumeNUD.Maximum = BSeriesSettings.AudioSettings.AudioInputGain.Maximum;

                        audioInVolumeNUD.SetValueIfValid(BSeriesSettings.AudioSettings.AudioInputGain.Value);
                    }

                    if (!BSeriesSettings.AudioSettings.AudioOutputGain.Visible)
                    {
                        audioOutVolumePanel.Visible = false;
                    }
                    else
                    {
                        audioOutVolumeNUD.Minimum = BSeriesSettings.AudioSettings.AudioOutputGain.Minimum;
                        audioOutVolumeNUD.Maximum = BSeriesSettings.AudioSettings.AudioOutputGain.Maximum;

                        audioOutVolumeNUD.SetValueIfValid(BSeriesSettings.AudioSettings.AudioOutputGain.Value);
                    }

                    if (!BSeriesSettings.AudioSettings.TalkInputGain.Visible)
                    {
                        talkInVolumePanel.Visible = false;
                    }
                    else
                    {
                        talkInVolumePanel.Visible = true;

                        talkInVolumeNUD.Minimum = BSeriesSettings.AudioSettings.TalkInputGain.Minimum;
                        talkInVolumeNUD.Maximum = BSeriesSettings.AudioSettings.TalkInputGain.Maximum;

                        talkInVolumeNUD.SetValueIfValid(BSeriesSettings.AudioSettings.TalkInputGain.Value);
                    }

                    if (!BSeriesSettings.AudioSettings.TalkOutputGain.Visible)
                    {
                        talkOutVolumePanel.Visible = false;
                    }
                    else
                    {
                        talkOutVolumeNUD.Minimum = BSeriesSettings.AudioSettings.TalkOutputGain.Minimum;
                        talkOutVolumeNUD.Maximum = BSeriesSettings.AudioSettings.TalkOutputGain.Maximum;

                        talkOutVolumeNUD.SetValueIfValid(BSeriesSettings.AudioSettings.TalkOutputGain.Value);
                    }
                }

                //WaherSettings
                if (BSeriesSettings.WasherConfiguration != null && washerConfigurationOptions != null)
                {
                    // Each range and increment is converted from milliseconds to seconds before
                    // the default is applied. For example, a WasherDelayMin of 500 and a
                    // WasherDelayIncrement of 100 become 0.5 and 0.1. Each Specified flag decides
                    // whether its field can be edited.
                    washerDelayNUD.Minimum = (decimal)washerConfigurationOptions.WasherDelayMin / 1000;
                    washerDelayNUD.Maximum = (decimal)washerConfigurationOptions.WasherDelayMax / 1000;
                    washerDelayNUD.Increment = (decimal)washerConfigurationOptions.WasherDelayIncrement / 1000;

                    washerDelayNUD.SetValueIfValid((decimal)washerConfigurationOptions.WasherDelayDefault / 1000);

                    washerDelayNUD.Enabled = washerConfigurationOptions.WasherDelaySpecified;

                    washerDurationNUD.Minimum = (decimal)washerConfigurationOptions.WasherDurationMin / 1000;
                    washerDurationNUD.Maximum = (decimal)washerConfigurationOptions.WasherDurationMax / 1000;
                    washerDurationNUD.Increment = (decimal)washerConfigurationOptions.WasherDurationIncrement / 1000;

                    washerDurationNUD.SetValueIfValid((decimal)washerConfigurationOptions.WasherDurationDefault / 1000);

                    washerDurationNUD.Enabled = washerConfigurationOptions.WasherDurationSpecified;

                    washerNumberNUD.Minimum = washerConfigurationOptions.WasherQuantoMin;
                    washerNumberNUD.Maximum = washerConfigurationOptions.WasherQuantoMax;
                    washerNumberNUD.Increment = washerConfigurationOptions.WasherQuantoIncrement;

                    washerNumberNUD.SetValueIfValid(washerConfigurationOptions.WasherQuantoDefault);

                    washerNumberNUD.Enabled = washerConfigurationOptions.WasherQuantoSpecified;

                    washerIntervalNUD.Minimum = (decimal)washerConfigurationOptions.WasherIntervalMin / 1000;
                    washerIntervalNUD.Maximum = (decimal)washerConfigurationOptions.WasherIntervalMax / 1000;
                    washerIntervalNUD.Increment = (decimal)washerConfigurationOptions.WasherIntervalIncrement / 1000;

                    washerIntervalNUD.SetValueIfValid((decimal)washerConfigurationOptions.WasherIntervalDefault / 1000);

                    washerIntervalNUD.Enabled = washerConfigurationOptions.WasherIntervalSpecified;

                    wiperDelayNUD.Minimum = (decimal)washerConfigurationOptions.BrushDelayMin / 1000;
                    wiperDelayNUD.Maximum = (decimal)washerConfigurationOptions.BrushDelayMax / 1000;
                    wiperDelayNUD.Increment = (decimal)washerConfigurationOptions.BrushDelayIncrement / 1000;

                    wiperDelayNUD.SetValueIfValid((decimal)washerConfigurationOptions.BrushDelayDefault / 1000);

                    wiperDelayNUD.Enabled = washerConfigurationOptions.BrushDelaySpecified;

                    wiperDurationNUD.Minimum = (decimal)washerConfigurationOptions.BrushDurationMin / 1000;
                    wiperDurationNUD.Maximum = (decimal)washerConfigurationOptions.BrushDurationMax / 1000;
                    wiperDurationNUD.Increment = (decimal)washerConfigurationOptions.BrushDurationIncrement / 1000;

                    wiperDurationNUD.SetValueIfValid((decimal)washerConfigurationOptions.BrushDurationDefault / 1000);

                    wiperDurationNUD.Enabled = washerConfigurationOptions.BrushDurationSpecified;

                    // The washer reflects the camera only when presets exist. The active box and
                    // options panel are on unless WasherIsCreate is set, and the stored timings
                    // below override the defaults set above. Without presets the controls keep
                    // those defaults.
                    if (presetNameList != null && presetNameList.Count > 0)
                    {
                        // Checking the box raises its handler, which, with initMode set, only
                        // copies the state into WasherIsActive.
                        washerOptionsPanel.Enabled = washerActiveComboBox.Checked = !BSeriesSettings.WasherIsCreate;

                        PresetDescription presetSelect = null;

                        presetComboBox.Items.Clear();

                        foreach (PresetDescription item in presetNameList)
                        {
                            presetComboBox.Items.Add(item);

                            if (item.NumP == BSeriesSettings.WasherConfiguration.NumP)
                            {
                                presetSelect = item;
                            }
                        }
                        // If no preset's NumP matches the configuration, presetSelect stays null.
                        presetComboBox.SelectedItem = presetSelect;

                        washerDelayNUD.SetValueIfValid((decimal)BSeriesSettings.WasherConfiguration.WasherDelay / 1000);
                        washerDurationNUD.SetValueIfValid((decimal)BSeriesSettings.WasherConfiguration.WasherDuration / 1000);
                        washerNumberNUD.SetValueIfValid(BSeriesSettings.WasherConfiguration.WasherQuanto);
                        washerIntervalNUD.SetValueIfValid((decimal)BSeriesSettings.WasherConfiguration.WasherInterval / 1000);
                        wiperDelayNUD.SetValueIfValid((decimal)BSeriesSettings.WasherConfiguration.BrushDelay / 1000);
                        wiperDurationNUD.SetValueIfValid((decimal)BSeriesSettings.WasherConfiguration.BrushDuration / 1000);
                    }
                }

                //OutputContactProgramList
                if (BSeriesSettings.OutputContactProgramList != null)
                {
                    OutputContactControl[] outputContacts = GetOutputContactControls();

                    for (int iContact = 0; iContact < outputContacts.Length; iContact++)
                    {
                        // A control with no entry for its NumberContact is disabled entirely.
                        // Otherwise it is enabled and filled, and initMode stops its change events
                        // from writing the values back.
                        var contactProgramList = BSeriesSettings.OutputContactProgramList.FirstOrDefault(item => item.NumberContact == outputContacts[iContact].NumberContact);

                        if (contactProgramList == null)
                        {
                            outputContacts[iContact].Enabled = false;
                        }
                        else
                        {
                            outputContacts[iContact].Enabled = true;
                            outputContacts[iContact].TypeContact = contactProgramList.Type;
                            outputContacts[iContact].TitleContact = contactProgramList.Title;
                            outputContacts[iContact].EnabledContact = contactProgramList.Enabled;
                            outputContacts[iContact].ConfirmClosureContact = contactProgramList.ConfirmClosure;
                        }
                    }
                }

                // Runs last so the tab set and the per-tab Default states cover the sections
                // loaded above.
                updateVisibleControls();

                initMode = false;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            finally
            {
                initMode = false;
            }
        }

        #endregion Change options

        #region Change events

        private void tvSystemComboBox_SelectionChange(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            // The enum value whose GetName equals the combo text becomes the system. If no name
            // matches, SysStandart keeps its old value and the profiles are still rechecked below.
            foreach (TVSystem item in Enum.GetValues(typeof(TVSystem)))
            {
                if (item.GetName() == tvSystemComboBox.SelectedItem.ToString())
                {
                    BSeriesSettings.SystemOptions.SysStandart = item;

                    // The current profile's position in Profiles is passed as the index that
                    // getCurrentVideoCodingParams compares with ProfileIndex.
                    for (int i = 0; i < BSeriesSettings.Profiles.Count; i++)
                    {
                        if (BSeriesSettings.Profiles[i].Name == curProfile.Name)
                        {
                            curVideoCodingParams =
                                getCurrentVideoCodingParams(i, item);

                            break;
                        }
                    }

                    break;
                }
            }

            // Other controls on the tab keep the previous lists until the profile is selected
            // again, which calls loadProfileOptions.
            changeProfilesOptions(BSeriesSettings.SystemOptions.SysStandart);

            defaultButton.Enabled = BSeriesSettings.SystemOptionsChanged = true;
        }

        private void profileComboBox_SelectionChange(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            for (int i = 0; i < BSeriesSettings.Profiles.Count; i++)
            {
                // The profile is matched by name, and its list position serves as the profile
                // index for the coding parameter lookup.
                if (BSeriesSettings.Profiles[i].Name == profileComboBox.SelectedItem.ToString())
                {
                    curProfile = (BSeriesProfile)BSeriesSettings.Profiles[i];

                    curVideoCodingParams =
                        getCurrentVideoCodingParams(i, BSeriesSettings.SystemOptions.SysStandart);

                    break;
                }
            }

            // Refills the whole tab from the new parameters. It may also correct the stored
            // resolution, frame rate or key interval and set ProfilesChanged.
            loadProfileOptions();

            defaultButton.Enabled = true;
        }

        private void videoFormatComboBox_SelectionChange(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            // H.264 and H.265 show the I-frame and rate control panels when the camera supports
            // them. They also show whichever of the quality or deviation panels the current rate
            // control selects.
            if (isVideoFormatH264(videoFormatComboBox.SelectedItem.ToString()))
            {
                curProfile.ProfileOptions.VideoFormat = StreamFormat.H264;

                iFrameRatePanel.Visible = curVideoCodingParams.KeyIntervalSupported;
                rateControlPanel.Visible = curVideoCodingParams.RateControlSupported;

                var rateControlSettings = rateControlSettingsForVideoFormat(curProfile.ProfileOptions.RateControl);

                rateControlSettings.Item1.Visible = rateControlSettings.Item2;
            }
            else if (isVideoFormatH265(videoFormatComboBox.SelectedItem.ToString()))
            {
                curProfile.ProfileOptions.VideoFormat = StreamFormat.H265;

                iFrameRatePanel.Visible = curVideoCodingParams.KeyIntervalSupported;
                rateControlPanel.Visible = curVideoCodingParams.RateControlSupported;

                var rateControlSettings = rateControlSettingsForVideoFormat(curProfile.ProfileOptions.RateControl);

                rateControlSettings.Item1.Visible = rateControlSettings.Item2;
            }
            else if (isVideoFormatMJPEG(videoFormatComboBox.SelectedItem.ToString()))
            {
                curProfile.ProfileOptions.VideoFormat = StreamFormat.MJPEG;

                iFrameRatePanel.Visible = false;
                rateControlPanel.Visible = false;

                var rateControlSettings = rateControlSettingsForVideoFormat(curProfile.ProfileOptions.RateControl);

                // For MJPEG, the quality or deviation panel from the pair is hidden. The profile's
                // rate control and Quality values are kept.
                rateControlSettings.Item1.Visible = false;
            }

            // The change is flagged even when the text matched none of the three formats.
            defaultButton.Enabled = BSeriesSettings.ProfilesChanged = true;
        }

        private void resolutionComboBox_SelectionChange(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            curProfile.ProfileOptions.ResolutionRepresentation = resolutionComboBox.SelectedItem.ToString();

            // Only changing the main profile's resolution affects the other profiles.
            if (curProfile.IsDefaultProfileKey)
            {
                curMainProfileResolution = curProfile.ProfileOptions.Resolution;

                // Distribute supplies the main profile's parameters for the new resolution, and
                // only their frame rate maximum is applied to the control.
                VideoCodingStandart mainProfileVcs =
                                    VideoCodingStandart.Distribute(Model,
                                                                   BSeriesSettings.SystemOptions.SysStandart,
                                                                   (uint)curProfile.Index,
                                                                   curProfile.Resolution,
                                                                   null);

                frameRateNUD.Maximum = mainProfileVcs.FramerateMax;

                foreach (VideoProfileInfo item in BSeriesSettings.Profiles)
                {
                    if (!item.IsDefaultProfileKey)
                    {
                        // Each non-main profile gets a new resolution list parsed with 'x' as the
                        // separator, as in "1280x720". A profile whose resolution is no longer
                        // listed takes the first entry.
                        item.AvailableResolutions = new List<VideoResolution>(mainProfileVcs.ResolutionAvailable
                                                                                                 .Split(';')
                                                                                                 .Select(x => VideoResolution.Parse(x, 'x')));

                        if (!item.AvailableResolutions.Contains(item.Resolution))
                        {
                            item.Resolution = item.AvailableResolutions.First();
                        }
                    }
                }
            }

            defaultButton.Enabled = BSeriesSettings.ProfilesChanged = true;
        }

        private void frameRateNUD_ValueChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            // Converted to int for FrameRate, while loadProfileOptions reads FrameRate back
            // through an int cast.
            curProfile.ProfileOptions.FrameRate = (int)frameRateNUD.Value;

            defaultButton.Enabled = BSeriesSettings.ProfilesChanged = true;
        }

        private void iFrameRateNUD_ValueChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            // The control's minimum is at least 1, so the uint cast never sees a negative value.
            curProfile.ProfileOptions.KeyInterval = (uint)iFrameRateNUD.Value;

            defaultButton.Enabled = BSeriesSettings.ProfilesChanged = true;
        }

        private void rateControlComboBox_SelectionChange(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            // Matched by enum name. If nothing matches, the stored rate control and the flags stay
            // unchanged, but the panels below are still updated.
            foreach (VideoSource.RateControl item in Enum.GetValues(typeof(VideoSource.RateControl)))
            {
                if (item.GetName() == rateControlComboBox.SelectedItem.ToString())
                {
                    curProfile.ProfileOptions.RateControl = item;

                    defaultButton.Enabled = BSeriesSettings.ProfilesChanged = true;

                    break;
                }
            }

            // Switching to VBR first puts the deviation combo back to QualityDefault. If that
            // changes its index, deviationComboBox_SelectionChange writes QualityDefault into
            // Quality. The quality combo below then selects that same index, so VBR starts from
            // the default quality.
            if (curProfile.ProfileOptions.RateControl == VideoSource.RateControl.VBR && curVideoCodingParams.DeviationSupported)
            {
                deviationComboBox.SelectedIndex = curVideoCodingParams.QualityDefault;
            }

            bool isQuality;

            // Shows the panel for the new rate control and selects the stored Quality index in it.
            // A changed index raises that combo's handler, which stores the same index again.
            enableSettingsForRateControl(curProfile.ProfileOptions.RateControl, out isQuality);

            if (isQuality)
            {
                if (curVideoCodingParams.QualitySupported)
                {
                    qualityComboBox.SelectedIndex = Convert.ToInt32(curProfile.ProfileOptions.Quality);
                }
            }
            else
            {
                if (curVideoCodingParams.DeviationSupported)
                {
                    deviationComboBox.SelectedIndex = Convert.ToInt32(curProfile.ProfileOptions.Quality);
                }
            }
        }

        private void videoBitrateNUD_ValueChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            // The control's range decides what the uint cast can see: the designer sets a minimum
            // of 16, and loadProfileOptions replaces it with BitrateMin.
            curProfile.ProfileOptions.Bitrate = (uint)videoBitrateNUD.Value;

            defaultButton.Enabled = BSeriesSettings.ProfilesChanged = true;
        }

        private void qualityComboBox_SelectionChange(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            // Quality stores the combo index as a byte. The deviation combo writes to the same
            // field, so whichever combo is showing owns the value.
            curProfile.ProfileOptions.Quality = System.Convert.ToByte(qualityComboBox.SelectedIndex);

            defaultButton.Enabled = BSeriesSettings.ProfilesChanged = true;
        }

        private void deviationComboBox_SelectionChange(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            curProfile.ProfileOptions.Quality = System.Convert.ToByte(deviationComboBox.SelectedIndex);

            defaultButton.Enabled = BSeriesSettings.ProfilesChanged = true;
        }

        private void encoderModeComboBox_SelectionChange(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            // The index is stored as BitflowType, matching the index-based selection in
            // loadProfileOptions.
            curProfile.ProfileOptions.BitflowType = System.Convert.ToByte(encoderModeComboBox.SelectedIndex);

            defaultButton.Enabled = BSeriesSettings.ProfilesChanged = true;
        }

        //-------AUDIO PROPERTIES-------//
        private void audioOnCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            // Only the Default button is enabled here. None of the Changed flags is set for audio
            // edits.
            BSeriesSettings.AudioSettings.AudioOn.Value = audioOnCheckBox.Checked;

            defaultButton.Enabled = true;
        }

        private void sourceComboBox_SelectionChange(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            // The combo lists LocalizedName values, but this compares them with AudioSource
            // GetName. Nothing is stored unless the two strings are equal.
            foreach (AudioSource item in Enum.GetValues(typeof(AudioSource)))
            {
                if (item.GetName() == sourceComboBox.SelectedItem.ToString())
                {
                    BSeriesSettings.AudioSettings.AudioSourceValue = item;

                    break;
                }
            }

            defaultButton.Enabled = true;
        }

        private void audioFormatComboBox_SelectionChange(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            // Matched by StreamFormat name. The handler then reloads the sampling-rate list, whose
            // new selection runs samplingRateComboBox_SelectionChange. This handler does not
            // enable the Default button itself.
            foreach (StreamFormat item in Enum.GetValues(typeof(StreamFormat)))
            {
                if (item.GetName() == audioFormatComboBox.SelectedItem.ToString())
                {
                    BSeriesSettings.AudioSettings.AudioFormat = item;

                    loadSamplingRate();

                    break;
                }
            }
        }

        private void samplingRateComboBox_SelectionChange(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            // Convert.ToInt32 parses the item text, so "16000" gives 16000. Text that is not a
            // number throws FormatException.
            BSeriesSettings.AudioSettings.SampleRateValue = Convert.ToInt32(samplingRateComboBox.SelectedItem);

            defaultButton.Enabled = true;
        }

        private void audioBitrateComboBox_SelectionChange(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            // Parsed the same way as the sample rate, so each bitrate name must be numeric text.
            BSeriesSettings.AudioSettings.BitrateValue = Convert.ToInt32(audioBitrateComboBox.SelectedItem);

            defaultButton.Enabled = true;
        }

        private void audioInVolumeNUD_ValueChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            // The value passes through byte before int. An explicit decimal-to-byte conversion
            // truncates any fraction and throws OverflowException outside 0 to 255.
            BSeriesSettings.AudioSettings.AudioInputGain.Value = (int)(byte)audioInVolumeNUD.Value;

            defaultButton.Enabled = true;
        }

        private void audioOutVolumeNUD_ValueChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            BSeriesSettings.AudioSettings.AudioOutputGain.Value = (int)(byte)audioOutVolumeNUD.Value;

            defaultButton.Enabled = true;
        }

        private void talkInVolumeNUD_ValueChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            // Talk gains are converted straight to int, with no byte step.
            BSeriesSettings.AudioSettings.TalkInputGain.Value = (int)talkInVolumeNUD.Value;

            defaultButton.Enabled = true;
        }

        private void talkOutVolumeNUD_ValueChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            BSeriesSettings.AudioSettings.TalkOutputGain.Value = (int)talkOutVolumeNUD.Value;

            defaultButton.Enabled = true;
        }

        //-------WASHER PROPERTIES-------//
        private void washerActiveComboBox_CheckedChanged(object sender, EventArgs e)
        {
            // WasherIsActive is copied before the guards, so it also records changes made by
            // loading and by this handler's own unchecking.
            BSeriesSettings.WasherIsActive = washerActiveComboBox.Checked;

            if (initMode || activeComboBoxMode)
            {
                return;
            }

            // Blocks the nested event that unchecking the box below would raise.
            activeComboBoxMode = true;

            if (washerActiveComboBox.Checked)
            {
                // With no presets the box cannot stay checked: a warning is shown and the box is
                // cleared. The nested call then only stores false.
                if (presetComboBox.Items.Count == 0)
                {
                    MessageBox.Show(Messages.WasherWarring);

                    washerActiveComboBox.Checked = false;
                }
                else
                {
                    if (presetComboBox.SelectedIndex == -1)
                    {
                        // Selecting the first preset raises presetComboBox_SelectionChange, which
                        // writes that preset's NumP into WasherConfiguration.
                        presetComboBox.SelectedIndex = 0;
                    }

                    defaultButton.Enabled = BSeriesSettings.WasherOptionsChanged = true;
                }
            }
            else
            {
                defaultButton.Enabled = BSeriesSettings.WasherOptionsChanged = true;
            }

            // The options panel follows the final state of the box, after any unchecking above.
            washerOptionsPanel.Enabled = washerActiveComboBox.Checked;

            activeComboBoxMode = false;
        }

        private void washerOptionsNUD_ValueChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            // Shared by the six timing controls, each of which names its field in the Tag set by
            // the designer. Seconds are scaled back to milliseconds and truncated, so 2.5 becomes
            // 2500. The washer count is stored unscaled.
            var nud = sender as NumericUpDown;

            if (nud == null || BSeriesSettings.WasherConfiguration == null)
            {
                return;
            }

            switch (nud.Tag.ToString())
            {
                case "washerDelay":
                    BSeriesSettings.WasherConfiguration.WasherDelay = (int)(nud.Value * 1000);
                    break;

                case "washerDuration":
                    BSeriesSettings.WasherConfiguration.WasherDuration = (int)(nud.Value * 1000);
                    break;

                case "washerNumber":
                    BSeriesSettings.WasherConfiguration.WasherQuanto = (int)nud.Value;
                    break;

                case "washerInterval":
                    BSeriesSettings.WasherConfiguration.WasherInterval = (int)(nud.Value * 1000);
                    break;

                case "wiperDelay":
                    BSeriesSettings.WasherConfiguration.BrushDelay = (int)(nud.Value * 1000);
                    break;

                case "wiperDuration":
                    BSeriesSettings.WasherConfiguration.BrushDuration = (int)(nud.Value * 1000);
                    break;
            }

            defaultButton.Enabled = BSeriesSettings.WasherOptionsChanged = true;
        }

        private void presetComboBox_SelectionChange(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            // NumP is read through .Value, which throws InvalidOperationException for a preset
            // whose NumP has no value.
            BSeriesSettings.WasherConfiguration.NumP = (presetComboBox.SelectedItem as PresetDescription).NumP.Value;

            defaultButton.Enabled = BSeriesSettings.WasherOptionsChanged = true;
        }

        //-------OUTPUT CONTACTS PROPERTIES-------//

        private void outputContactControl_TypeContactChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            // The four contact handlers share this shape and differ only in the property they
            // copy. A control whose NumberContact has no entry in OutputContactProgramList changes
            // nothing.
            var control = sender as OutputContactControl;

            var outputContactProgram =
                        BSeriesSettings.OutputContactProgramList.FirstOrDefault(item => item.NumberContact == control.NumberContact);

            if (outputContactProgram == null)
            {
                return;
            }

            outputContactProgram.Type = control.TypeContact;

            defaultButton.Enabled = BSeriesSettings.OutputContactProgramListChanged = true;
        }

        private void outputContactControl_TitleContactChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            var control = sender as OutputContactControl;

            var outputContactProgram =
                        BSeriesSettings.OutputContactProgramList.FirstOrDefault(item => item.NumberContact == control.NumberContact);

            if (outputContactProgram == null)
            {
                return;
            }

            outputContactProgram.Title = control.TitleContact;

            defaultButton.Enabled = BSeriesSettings.OutputContactProgramListChanged = true;
        }

        private void outputContactControl_EnabledContactChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            var control = sender as OutputContactControl;

            var outputContactProgram =
                        BSeriesSettings.OutputContactProgramList.FirstOrDefault(item => item.NumberContact == control.NumberContact);

            if (outputContactProgram == null)
            {
                return;
            }

            outputContactProgram.Enabled = control.EnabledContact;

            defaultButton.Enabled = BSeriesSettings.OutputContactProgramListChanged = true;
        }

        private void outputContactControl_ConfirmClosureContactChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }

            var control = sender as OutputContactControl;

            var outputContactProgram =
                        BSeriesSettings.OutputContactProgramList.FirstOrDefault(item => item.NumberContact == control.NumberContact);

            if (outputContactProgram == null)
            {
                return;
            }

            outputContactProgram.ConfirmClosure = control.ConfirmClosureContact;

            defaultButton.Enabled = BSeriesSettings.OutputContactProgramListChanged = true;
        }

        //--------------DEFAULT--------------//
        private void defaultButton_Click(object sender, EventArgs e)
        {
            // Only the visible tab is reset. On the base tab, the TV system default is applied
            // first because its handler recomputes curVideoCodingParams, and defaultVideoOptions
            // reads those parameters next.
            if (videoSettingsTabControl.SelectedTab == baseVideoTabPage)
            {
                defaultSystemOptions();
                defaultVideoOptions();
            }
            else if (videoSettingsTabControl.SelectedTab == aditionalTabPage)
            {
                defaultAudioOptions();
            }
            else if (videoSettingsTabControl.SelectedTab == watcherTabPage)
            {
                defaultWasherOptions();
            }
            else if (videoSettingsTabControl.SelectedTab == outputContactsTabPage)
            {
                defaultOutputContactsOptions();
            }

            // Disabled after any reset. The Deselected handler saves this state for the tab when
            // the user leaves it.
            defaultButton.Enabled = false;
        }
        private OutputContactControl[] GetOutputContactControls()
        {
            // Order is One, Two, Three. Callers match each control by NumberContact, not by
            // position.
            return new OutputContactControl[]
            {
                outputContactOneOCC,
                outputContactTwoOCC,
                outputContactThreeOCC
            };
        }

        private void videoSettingsTabControl_Selected(object sender, TabControlEventArgs e)
        {
            // Restores the Default button state saved for the tab being entered. An index of -1 or
            // a missing array is ignored. Deselected runs for the old tab before Selected runs for
            // the new one, so the old state is saved before this reads.
            if (e.TabPageIndex != -1 && defaultButton.Tag != null && defaultButton.Tag is bool[])
            {
                defaultButton.Enabled = ((bool[])defaultButton.Tag)[e.TabPageIndex];
            }
        }

        private void videoSettingsTabControl_Deselected(object sender, TabControlEventArgs e)
        {
            // Saves the button state for the tab being left, so each tab keeps its own record of
            // whether there is anything to reset.
            if (e.TabPageIndex != -1 && defaultButton.Tag != null && defaultButton.Tag is bool[])
            {
                ((bool[])defaultButton.Tag)[e.TabPageIndex] = defaultButton.Enabled;
            }
        }

        //--------------SAVE CHANGES--------------//
        private void okButton_Click(object sender, EventArgs e)
        {
            // Passes the edited settings to the base class for saving. The designer sets this
            // button's DialogResult to OK, so a modal dialog then closes.
            OnSaveSettingsNeeded(BSeriesSettings, SettingsCategory.VideoOptions, DeviceChannels, null);
        }

        #endregion Change Events
    }
}
