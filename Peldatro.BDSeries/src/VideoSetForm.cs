/*
 * Shows a camera's stream, exposure, white-balance and image options from a BDSeriesVideoOptions
 * object in a modal form and stores the user's choices back. Load checks the stored format button,
 * which raises rbVideoFormat_CheckedChanged; that handler chains SetTransportProtocol, SetQuality,
 * SetBitrate and SetResolution, and SetResolution ends in FillFPS. Load then builds MappingTable
 * objects that turn camera values into slider positions for the model, firmware and TV system.
 * After loading, the resolution, bitrate and quality handlers, FillFPS and the defaults button
 * write into options at once, before OK; btOk_Click converts the other controls back through the
 * same tables.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using VideoSource;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Camera;

#endregion

namespace Peldatro.BDSeries
{
    /// <summary>
    /// Modal dialog that edits a BDSeriesVideoOptions in place and writes stream display and crop
    /// state straight onto camera.SpecialParams. VideoSetForm_Load enables, ranges and fills every
    /// control by camera model, firmware and TV system, and btOk_Click copies the controls back.
    /// </summary>
    public class VideoSetForm : Form
    {
        #region Variables

        /// <summary>
        /// Read and written only through the options property. Load tests it for null, but every
        /// other handler dereferences it directly, so those handlers rely on the two-argument
        /// constructor having set it before the form is shown.
        /// </summary>
        private BDSeriesVideoOptions _options;
        /// <summary>
        /// Set only while VideoSetForm_Load fills the controls from options. Every
        /// SelectedIndexChanged and ValueChanged handler returns early while it is set. As a
        /// result, selections made in code during loading are not written back into options, and
        /// labels that Load sets by hand are not overwritten.
        /// </summary>
        private bool initMode = false;
        /// <summary>
        /// True for the whole of VideoSetForm_Load, even when options is null. SetResolution,
        /// FillFPS and rbVideoFormat_CheckedChanged test it. While it is set they take the stored
        /// resolution and frame rate from options instead of matching the current combo selection,
        /// which is still empty then.
        /// </summary>
        private bool isLoad = false;

        // Mapping tables
        private MappingTable minShutterSpeedMappingTable; 
        /// <summary>
        /// Converts the camera value carried in a "manual" exposure string to a trackExposManual
        /// position and back. Load builds a fresh table each time it runs, chosen by exact model
        /// text and, for some models, by TV system.
        /// </summary>
        private MappingTable manualMappingTable;
        /// <summary>
        /// Converts the camera value that follows "fixedshutter" in the exposure string to a
        /// trackExposFixShutter position and back. Its entry count has to agree with the slider
        /// Maximum that Load sets beside it, or the last positions have no entry.
        /// </summary>
        private MappingTable fixedShutterMappingTable;
        /// <summary>
        /// Built the same way for every model, but read only on BD3070 paths: in Load, btOk_Click,
        /// rbWhiteBalans_Click and trackWhiteBalManual_ValueChanged. On the other models the same
        /// white-balance slider holds a raw red gain instead of a table position.
        /// </summary>
        private MappingTable autoShutMinSpeedMappingTable;
        /// <summary>
        /// Supplies CamModel, FillCamInfo and SpecialParams through the interface. The Camera_BD
        /// property, the as-cast before hasBLC and the To&lt;Camera&gt;() call in Load each view
        /// this same object as a Camera.
        /// </summary>
        Peldatro.Camera.IAMCamera camera;
        /// <summary>
        /// Null when options give no per-format lists. The code then falls back to
        /// PossibleResolution or to fixed per-model lists.
        /// </summary>
        private Dictionary<string, string> availibleResolutions;
        /// <summary>
        /// Holds the last comma-split list that Load or rbVideoFormat_CheckedChanged used to fill
        /// cbVideoResolution. Load reads its Length to decide whether to add items; the format
        /// handler replaces it on each switch.
        /// </summary>
        private string[] resolutions;
        /// <summary>
        /// Frame rates behind cbFrameRate, in item order. btOk_Click indexes it with
        /// cbFrameRate.SelectedIndex.
        /// </summary>
        private float[] fpsValues;

        #endregion
        #region Properties

        /// <summary>
        /// Every handler reaches the edited object through this property, which adds no checks of
        /// its own.
        /// </summary>
        private BDSeriesVideoOptions options
        {
            get { return _options; }
            // The only caller of the setter is the two-argument constructor.
            set { _options = value; }
        }
        /// <summary>
        /// Casts the IAMCamera given to the constructor. It throws InvalidCastException when that
        /// object is not a Camera.
        /// </summary>
        public Camera Camera_BD { get { return (Camera)camera; } }
        #endregion

        #region Constructors

        /// <summary>
        /// Creates the controls and sets the icon only; options and camera stay null until the
        /// two-argument constructor assigns them.
        /// </summary>
        public VideoSetForm()
        {
            // Creates every control, applies the localized resources and wires the event handlers.
            // Nothing in the class may touch a control before this has run.
            InitializeComponent();
            // The two-argument constructor assigns the same icon again after this chained call.
            this.Icon = OEMResources.Items.FormIcon;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so InitializeComponent has run before the
        /// fields are set. Without options, Load only toggles isLoad.
        /// </summary>
        public VideoSetForm(BDSeriesVideoOptions options,Peldatro.Camera.IAMCamera camera):this()
        {
            this.Icon = OEMResources.Items.FormIcon;
            // Only the reference is kept. Nothing is read from options until Load runs, so the
            // caller may still change the object between construction and showing the dialog.
            this.options = options;
            // Must be a Camera underneath, because Camera_BD and the hasBLC call both cast it to
            // that type.
            this.camera = camera;
        }
        #endregion
        #region Event Handlers 
        /// <summary>
        /// Fills the controls in a fixed order: format and resolution, transport, audio and frame
        /// rate, exposure tables and mode, rotation, white balance, WDR, noise reduction, IR, BLC,
        /// display, crop and portrait mode. Form.Load raises it once, before the dialog first
        /// appears.
        /// </summary>
        private void VideoSetForm_Load(object sender, EventArgs e)
        {
            // Set before any control changes, because the format handler raised further down reads
            // it to take stored values instead of the current, still empty selections.
            isLoad = true;
            if (options != null)
            {
                // From here to the end of this block the SelectedIndexChanged and ValueChanged
                // guards skip their writes. The Click handlers, rbVideoFormat_CheckedChanged,
                // rbTransportProtocol_CheckedChanged and rbExposuse_CheckedChanged have no such
                // guard and still run.
                initMode = true;
                // A blank model is filled in first, because nearly every branch below keys on
                // CamModel.
                if (camera.CamModel.Trim().Length == 0)
                {
                    // The model tests below read CamModel after this call. A model that is still
                    // blank fails every model-name test and falls into the generic branches.
                    camera.FillCamInfo();
                }
                // Fetched once per dialog. Every later format switch reuses this same dictionary,
                // so a change in options after this point is not seen.
                availibleResolutions = options.GetAvailibleResolution();
                // Checking a format radio button raises rbVideoFormat_CheckedChanged whenever the
                // button's state changes. That handler fills cbVideoResolution, the bitrate and
                // the frame rates from availibleResolutions, which is why that dictionary is
                // loaded on the line above.
                if (options.VideoFormat == StreamFormat.H264)
                    rbH264.Checked = true;
                else if (options.VideoFormat == StreamFormat.MPEG4)
                    rbMPEG4.Checked = true;
                else
                    rbMJpeg.Checked = true;

                // NSX cameras lose MPEG-4 but keep H.264 and MJPEG enabled, whatever
                // ResolutionParam says.
                if (Camera_BD.IsNSX)
                    rbMPEG4.Enabled = false;
                else
                {
                    // These run after the stored format was checked. Changing Enabled raises no
                    // CheckedChanged, so the format handler does not run again here.
                    rbH264.Enabled = options.ResolutionParam.IsH264Support;
                    rbMPEG4.Enabled = options.ResolutionParam.IsMPEG4Support;
                    rbMJpeg.Enabled = options.ResolutionParam.IsMJPEGSupport;
                }
                // HTTP is offered only with MJPEG available, because choosing HTTP switches the
                // format to MJPEG.
                rbHttp.Enabled = rbMJpeg.Enabled && Camera_BD.IsFirmwareSupportHttpVideo;

                // PossibleResolution is split on commas, and that one list then serves whichever
                // format button is checked.
                if (availibleResolutions == null)
                    resolutions = options.PossibleResolution.Split(',');
                else
                {
                    // The dictionary must hold the key of the checked format, "h264.1", "mjpeg" or
                    // "mpeg4". A missing key throws KeyNotFoundException.
                    if (rbH264.Checked)
                        resolutions = availibleResolutions["h264.1"].Split(',');
                    // The three tests are not chained with else, but the format buttons share
                    // panel2, so only one can be checked and one assignment runs.
                    if (rbMJpeg.Checked)
                        resolutions = availibleResolutions["mjpeg"].Split(',');
                    if (rbMPEG4.Checked)
                        resolutions = availibleResolutions["mpeg4"].Split(',');
                }

                // The format handler raised above may already have filled the combo. The count
                // check stops its items from being added a second time.
                if (resolutions.Length > 0 && cbVideoResolution.Items.Count == 0)
                    foreach (string item in resolutions)
                        cbVideoResolution.Items.Add(item);

                // Runs after the format was chosen, so it overrides any UDP default that
                // SetTransportProtocol picked for H.264 or MPEG-4.
                if (options.RtspEnabled)
                {
                    // If TransportProtocolType is neither UDP nor TCP, both RTSP buttons end up
                    // clear, and with rbHttp also cleared no transport button is checked.
                    rbRtspUdp.Checked = options.TransportProtocolType == NET_PROTOCOL_TYPE.UDP;
                    rbRtspTcp.Checked = options.TransportProtocolType == NET_PROTOCOL_TYPE.TCP;
                    // Clearing rbHttp raises nothing, because rbHttp is wired only to Click.
                    rbHttp.Checked = false;
                }
                else
                {
                    // rbHttp reacts only to Click, so checking it here does not force MJPEG during
                    // loading.
                    rbHttp.Checked = true;
                    rbRtspTcp.Checked = rbRtspUdp.Checked = false;
                }
                
                // Hands the audio control its codec list together with the stored format and
                // bitrate; btOk_Click reads both back through GetAudioAudioFormat and
                // GetAudioBitrate.
                audioSettings.LoadAudioFormats(options.AvailibleAudioCodecs, options.AudioFormat, options.AudioBitrate);

                // A MaxFrameRate of 0 means no frame-rate list is built. btOk_Click applies the
                // same test before reading cbFrameRate.
                if (options.MaxFrameRate != 0)
                    FillFPS();
                
                // Only the exact text BD4070DV matches. The combo is still filled, and btOk_Click
                // still reads its selected index whenever MaxFrameRate is nonzero.
                if(camera.CamModel == "BD4070DV")
                    cbFrameRate.Enabled = false;

                // An integer compared against thresholds such as 201012 below. FwVersion is also
                // searched for the same digits as text.
                int firmwareDate = options.GetFirmwareDate();

                // Only the exact date 201110 matches. For other BD133 firmware these four buttons
                // keep their designer state.
                if (camera.CamModel == "BD133" && firmwareDate == 201110)
                {
                    // BD133 is too short for the disabling branch further down and is absent from
                    // the re-enabling switch, so these four buttons stay disabled.
                    rbExposFixShut.Enabled = rbExposFlickerless.Enabled = rbExposIris.Enabled = rbExposManual.Enabled = false;
                }


                #region table with minimum exposure
                // Each Add pairs a camera value (first argument) with a slider position (second
                // argument) and an optional label. Load converts with GetInValueByExtValue,
                // btOk_Click converts back with GetExtValueByInValue, and labels come from
                // GetRepresentation of the position. In the BD3070 PAL table, a stored
                // MinShutterSpeed of 8 puts the slider at 4 and shows "1/3". Positions must stay
                // within the slider's Minimum..Maximum, because setting TrackBar.Value outside
                // that range throws ArgumentOutOfRangeException.
                minShutterSpeedMappingTable = new MappingTable();
                // This branch sets neither Minimum nor Maximum. It relies on the designer range
                // 1..6 of trackExposMinShutSpeed, which matches its six entries. If TVSystem is
                // neither PAL nor NTSC, the table stays empty.
                if (camera.CamModel.Contains("BD3070"))
                {
                    // The PAL and NTSC tables share camera values 1, 2, 4 and 8 at positions 1..4
                    // and differ at positions 5 and 6: 12 and 25 for PAL, 15 and 30 for NTSC, each
                    // with its own labels.
                    if (options.TVSystem == TVSystem.PAL)
                    {
                        minShutterSpeedMappingTable.Add(1, 1, "1/25");
                        minShutterSpeedMappingTable.Add(2, 2, "1/12");
                        minShutterSpeedMappingTable.Add(4, 3, "1/6");
                        minShutterSpeedMappingTable.Add(8, 4, "1/3");
                        minShutterSpeedMappingTable.Add(12, 5, "1/1.5");
                        minShutterSpeedMappingTable.Add(25, 6, "1");
                    }
                    else if (options.TVSystem == TVSystem.NTSC)
                    {
                        minShutterSpeedMappingTable.Add(1, 1, "1/30");
                        minShutterSpeedMappingTable.Add(2, 2, "1/15");
                        minShutterSpeedMappingTable.Add(4, 3, "1/8");
                        minShutterSpeedMappingTable.Add(8, 4, "1/4");
                        minShutterSpeedMappingTable.Add(15, 5, "1/2");
                        minShutterSpeedMappingTable.Add(30, 6, "1");
                    }
                }
                else
                {
                    // NSX cameras choose their table from TVSystem_NSX, not TVSystem, and both of
                    // their cases set Minimum and Maximum themselves.
                    if (Camera_BD.IsNSX)
                    {
                        trackExposMinShutSpeed.Minimum = 1;
                        switch (options.TVSystem_NSX)
                        {
                            case TVSystem_NSX.ntsc_60_autoiris:
                            case TVSystem_NSX.ntsc_60:
                            case TVSystem_NSX.ntsc_wdr_30_autoiris:
                            case TVSystem_NSX.ntsc_wdr_30:
                            case TVSystem_NSX.ntsc_wdr_60_autoiris:
                            case TVSystem_NSX.ntsc_wdr_60:
                                // Camera values here are not monotonic. They fall from 500 to 60
                                // and then restart at 1 up to 30, while positions keep rising
                                // 1..14 in display order. For example, position 9 is camera value
                                // 1, labelled "1/30".
                                minShutterSpeedMappingTable.Add(500, 1, "1/500");
                                minShutterSpeedMappingTable.Add(350, 2, "1/350");
                                minShutterSpeedMappingTable.Add(250, 3, "1/250");
                                minShutterSpeedMappingTable.Add(180, 4, "1/180");
                                minShutterSpeedMappingTable.Add(125, 5, "1/125");
                                minShutterSpeedMappingTable.Add(100, 6, "1/100");
                                minShutterSpeedMappingTable.Add(90, 7, "1/90");
                                minShutterSpeedMappingTable.Add(60, 8, "1/60");
                                minShutterSpeedMappingTable.Add(1, 9, "1/30");
                                minShutterSpeedMappingTable.Add(2, 10, "1/15");
                                minShutterSpeedMappingTable.Add(4, 11, "1/8");
                                minShutterSpeedMappingTable.Add(8, 12, "1/4");
                                minShutterSpeedMappingTable.Add(15, 13, "1/2");
                                minShutterSpeedMappingTable.Add(30, 14, "1");
                                // Fourteen entries here against thirteen in the PAL-type case
                                // below, so the slider length follows the NSX system value.
                                trackExposMinShutSpeed.Maximum = 14;
                                break;
                            // default shares this table with None and pal_wdr_50, so any
                            // TVSystem_NSX value not listed in the NTSC cases gets the 13-step
                            // table.
                            default:
                            case TVSystem_NSX.None:
                            case TVSystem_NSX.pal_wdr_50:
                                minShutterSpeedMappingTable.Add(425, 1, "1/425");
                                minShutterSpeedMappingTable.Add(300, 2, "1/300");
                                minShutterSpeedMappingTable.Add(215, 3, "1/215");
                                minShutterSpeedMappingTable.Add(150, 4, "1/150");
                                minShutterSpeedMappingTable.Add(120, 5, "1/120");
                                minShutterSpeedMappingTable.Add(100, 6, "1/100");
                                minShutterSpeedMappingTable.Add(75, 7, "1/75");
                                minShutterSpeedMappingTable.Add(50, 8, "1/50");
                                minShutterSpeedMappingTable.Add(1, 9, "1/25");
                                minShutterSpeedMappingTable.Add(2, 10, "1/12");
                                minShutterSpeedMappingTable.Add(4, 11, "1/6");
                                minShutterSpeedMappingTable.Add(8, 12, "1/3");
                                minShutterSpeedMappingTable.Add(25, 13, "1/1.5");
                                trackExposMinShutSpeed.Maximum = 13;
                                break;
                        }
                        
                    }
                    else if (camera.CamModel == "BD3570" || camera.CamModel == "BD4570" || camera.CamModel == "BD3570RC")
                    {
                        // BD3570, BD4570 and BD3570RC need exact model text. Their PAL table uses
                        // camera values 1, 3, 6, 12 and 25, unlike the 1, 2, 4, 8 and 25 of BD3370
                        // and BD4070R, so a stored 3 has an entry only here.
                        trackExposMinShutSpeed.Minimum = 1;
                        if (options.TVSystem == TVSystem.PAL)
                        {
                            // Five PAL positions against six NTSC ones, so the slider length
                            // depends on the TV system.
                            trackExposMinShutSpeed.Maximum = 5;
                            minShutterSpeedMappingTable.Add(1, 1, "1/25");
                            minShutterSpeedMappingTable.Add(3, 2, "1/12");
                            minShutterSpeedMappingTable.Add(6, 3, "1/6");
                            minShutterSpeedMappingTable.Add(12, 4, "1/3");
                            minShutterSpeedMappingTable.Add(25, 5, "1/1.5");
                        }
                        else if (options.TVSystem == TVSystem.NTSC)
                        {
                            trackExposMinShutSpeed.Maximum = 6;
                            minShutterSpeedMappingTable.Add(1, 1, "1/30");
                            minShutterSpeedMappingTable.Add(2, 2, "1/15");
                            minShutterSpeedMappingTable.Add(4, 3, "1/8");
                            minShutterSpeedMappingTable.Add(8, 4, "1/4");
                            minShutterSpeedMappingTable.Add(15, 5, "1/2");
                            minShutterSpeedMappingTable.Add(30, 6, "1");
                        }
                    }
                    else if (camera.CamModel == "BD3370")
                    {
                        // BD3370 shares its values and labels with the BD4070R branch below; the
                        // difference is that this branch sets Minimum explicitly.
                        trackExposMinShutSpeed.Minimum = 1;
                        if (options.TVSystem == TVSystem.PAL)
                        {
                            trackExposMinShutSpeed.Maximum = 5;
                            minShutterSpeedMappingTable.Add(1, 1, "1/25");
                            minShutterSpeedMappingTable.Add(2, 2, "1/12");
                            minShutterSpeedMappingTable.Add(4, 3, "1/6");
                            minShutterSpeedMappingTable.Add(8, 4, "1/3");
                            minShutterSpeedMappingTable.Add(25, 5, "1/1.5");
                        }
                        else if (options.TVSystem == TVSystem.NTSC)
                        {
                            trackExposMinShutSpeed.Maximum = 6;
                            minShutterSpeedMappingTable.Add(1, 1, "1/30");
                            minShutterSpeedMappingTable.Add(2, 2, "1/15");
                            minShutterSpeedMappingTable.Add(4, 3, "1/8");
                            minShutterSpeedMappingTable.Add(8, 4, "1/4");
                            minShutterSpeedMappingTable.Add(15, 5, "1/2");
                            minShutterSpeedMappingTable.Add(30, 6, "1");
                        }
                    }
                    else if (camera.CamModel == "BD4070R" || camera.CamModel == "BD4070DV")
                    {
                        // This branch and the BD4330/BD4370 branch set only Maximum. Minimum keeps
                        // its current value, which on a new form is the designer value 1.
                        if (options.TVSystem == TVSystem.PAL)
                        {
                            trackExposMinShutSpeed.Maximum = 5;
                            minShutterSpeedMappingTable.Add(1, 1, "1/25");
                            minShutterSpeedMappingTable.Add(2, 2, "1/12");
                            minShutterSpeedMappingTable.Add(4, 3, "1/6");
                            minShutterSpeedMappingTable.Add(8, 4, "1/3");
                            minShutterSpeedMappingTable.Add(25, 5, "1/1.5");
                        }
                        else if (options.TVSystem == TVSystem.NTSC)
                        {
                            trackExposMinShutSpeed.Maximum = 6;
                            minShutterSpeedMappingTable.Add(1, 1, "1/30");
                            minShutterSpeedMappingTable.Add(2, 2, "1/15");
                            minShutterSpeedMappingTable.Add(4, 3, "1/8");
                            minShutterSpeedMappingTable.Add(8, 4, "1/4");
                            minShutterSpeedMappingTable.Add(15, 5, "1/2");
                            minShutterSpeedMappingTable.Add(30, 6, "1");
                        }
                    }
                    else if (camera.CamModel.Contains("BD4330") || camera.CamModel.Contains("BD4370"))
                    {
                        if (options.TVSystem == TVSystem.PAL)
                        {
                            // The PAL table here matches the NSX default table entry for entry.
                            // The NTSC table differs from the NSX one only at position 5: camera
                            // value 120 and "1/120" here, 125 and "1/125" there.
                            trackExposMinShutSpeed.Maximum = 13;
                            minShutterSpeedMappingTable.Add(425, 1, "1/425");
                            minShutterSpeedMappingTable.Add(300, 2, "1/300");
                            minShutterSpeedMappingTable.Add(215, 3, "1/215");
                            minShutterSpeedMappingTable.Add(150, 4, "1/150");
                            minShutterSpeedMappingTable.Add(120, 5, "1/120");
                            minShutterSpeedMappingTable.Add(100, 6, "1/100");
                            minShutterSpeedMappingTable.Add(75, 7, "1/75");
                            minShutterSpeedMappingTable.Add(50, 8, "1/50");
                            minShutterSpeedMappingTable.Add(1, 9, "1/25");
                            minShutterSpeedMappingTable.Add(2, 10, "1/12");
                            minShutterSpeedMappingTable.Add(4, 11, "1/6");
                            minShutterSpeedMappingTable.Add(8, 12, "1/3");
                            minShutterSpeedMappingTable.Add(25, 13, "1/1.5");
                        }
                        else if (options.TVSystem == TVSystem.NTSC)
                        {
                            trackExposMinShutSpeed.Maximum = 14;
                            minShutterSpeedMappingTable.Add(500, 1, "1/500");
                            minShutterSpeedMappingTable.Add(350, 2, "1/350");
                            minShutterSpeedMappingTable.Add(250, 3, "1/250");
                            minShutterSpeedMappingTable.Add(180, 4, "1/180");
                            minShutterSpeedMappingTable.Add(120, 5, "1/120");
                            minShutterSpeedMappingTable.Add(100, 6, "1/100");
                            minShutterSpeedMappingTable.Add(90, 7, "1/90");
                            minShutterSpeedMappingTable.Add(60, 8, "1/60");
                            minShutterSpeedMappingTable.Add(1, 9, "1/30");
                            minShutterSpeedMappingTable.Add(2, 10, "1/15");
                            minShutterSpeedMappingTable.Add(4, 11, "1/8");
                            minShutterSpeedMappingTable.Add(8, 12, "1/4");
                            minShutterSpeedMappingTable.Add(15, 13, "1/2");
                            minShutterSpeedMappingTable.Add(30, 14, "1");
                        }
                    }
                    else if (firmwareDate >= 201012)
                    {
                        // Reached by any model not named above whose firmware date is at least
                        // 201012. Minimum and Maximum are set once, before the TV system test.
                        trackExposMinShutSpeed.Minimum = 1;
                        trackExposMinShutSpeed.Maximum = 5;
                        if (options.TVSystem == TVSystem.PAL)
                        {
                            minShutterSpeedMappingTable.Add(1, 1, "1/25");
                            minShutterSpeedMappingTable.Add(2, 2, "1/12");
                            minShutterSpeedMappingTable.Add(4, 3, "1/6");
                            minShutterSpeedMappingTable.Add(8, 4, "1/3");
                            minShutterSpeedMappingTable.Add(25, 5, "1/1.5");
                        }
                        else if (options.TVSystem == TVSystem.NTSC)
                        {
                            minShutterSpeedMappingTable.Add(1, 1, "1/30");
                            minShutterSpeedMappingTable.Add(2, 2, "1/15");
                            minShutterSpeedMappingTable.Add(4, 3, "1/8");
                            minShutterSpeedMappingTable.Add(8, 4, "1/4");
                            // NTSC has only five steps here, with camera value 30 labelled "1/2",
                            // so both TV systems fit the shared Maximum of 5 set above.
                            minShutterSpeedMappingTable.Add(30, 5, "1/2");
                        }

                    }
                    else
                    {
                        // Older firmware starts at camera value 4, so the values 1 and 2 that
                        // other tables begin with have no entry in this table.
                        trackExposMinShutSpeed.Minimum = 1;
                        trackExposMinShutSpeed.Maximum = 4;
                        if (options.TVSystem == TVSystem.PAL)
                        {
                            minShutterSpeedMappingTable.Add(4, 1, "1/6");
                            minShutterSpeedMappingTable.Add(8, 2, "1/3");
                            minShutterSpeedMappingTable.Add(12, 3, "1/2");
                            minShutterSpeedMappingTable.Add(25, 4, "1");
                        }
                        else if (options.TVSystem == TVSystem.NTSC)
                        {
                            minShutterSpeedMappingTable.Add(4, 1, "1/8");
                            minShutterSpeedMappingTable.Add(8, 2, "1/4");
                            minShutterSpeedMappingTable.Add(15, 3, "1/2");
                            minShutterSpeedMappingTable.Add(30, 4, "1");
                        }
                    }
                }
                // A stored MinShutterSpeed below the slider Minimum, for example 0, marks the
                // setting as unsupported. The slider is parked at Minimum and disabled. btOk_Click
                // then leaves MinShutterSpeed as it was, because it writes the value only while
                // the slider is enabled. rbExposuse_CheckedChanged repeats this test when Auto is
                // chosen.
                if (options.MinShutterSpeed >= trackExposMinShutSpeed.Minimum)
                {
                    // The returned position is assigned directly to TrackBar.Value, so it has to
                    // fall inside the range set above.
                    trackExposMinShutSpeed.Value = (int)minShutterSpeedMappingTable.GetInValueByExtValue(options.MinShutterSpeed);
                    // The label is set by hand because initMode keeps
                    // trackExposMinShutSpeed_ValueChanged from doing it.
                    lblExposMinShutSpeed.Text = minShutterSpeedMappingTable.GetRepresentation(trackExposMinShutSpeed.Value);
                }
                else
                {
                    // Parking at Minimum keeps Value inside the range whatever the stored number
                    // was.
                    trackExposMinShutSpeed.Value = trackExposMinShutSpeed.Minimum;
                    trackExposMinShutSpeed.Enabled = false;
                }
                #endregion

                #region table manual

                // In the labelled tables, camera values count down as positions rise. For BD3570
                // PAL, position 14 is camera value 4, labelled "1/25". Exposure strings carry the
                // camera value, so "manual4" loads at position 14.
                manualMappingTable = new MappingTable();
                // All three manual tables start at position 1; only Maximum differs between them.
                trackExposManual.Minimum = 1;
                // Matches exact model text, unlike the Contains tests used elsewhere, so a
                // suffixed variant not listed falls to default. In the labelled tables a position
                // equals Maximum minus the camera value: for BD133, camera value 5 gives 22 - 5 =
                // 17, labelled "1/25".
                switch (camera.CamModel)
                {
                    case "BD3570RC":
                    case "BD3570":
                    case "BD4570":
                        if (options.TVSystem == TVSystem.PAL)
                        {
                            trackExposManual.Maximum = 18;
                            manualMappingTable.Add(17, 1, "1/10000");
                            manualMappingTable.Add(16, 2, "1/3500");
                            manualMappingTable.Add(15, 3, "1/2500");
                            manualMappingTable.Add(14, 4, "1/1250");
                            manualMappingTable.Add(13, 5, "1/600");
                            manualMappingTable.Add(12, 6, "1/425");
                            manualMappingTable.Add(11, 7, "1/300");
                            manualMappingTable.Add(10, 8, "1/215");
                            manualMappingTable.Add(9, 9, "1/150");
                            manualMappingTable.Add(8, 10, "1/120");
                            manualMappingTable.Add(7, 11, "1/100");
                            manualMappingTable.Add(6, 12, "1/75");
                            manualMappingTable.Add(5, 13, "1/50");
                            manualMappingTable.Add(4, 14, "1/25");
                            manualMappingTable.Add(3, 15, "1/12");
                            manualMappingTable.Add(2, 16, "1/6");
                            manualMappingTable.Add(1, 17, "1/3");
                            manualMappingTable.Add(0, 18, "1/1.5");
                        }
                        else
                        {
                            // Any TV system other than PAL, not only NTSC, gets this 19-step
                            // table.
                            trackExposManual.Maximum = 19;
                            manualMappingTable.Add(18, 1, "1/10000");
                            manualMappingTable.Add(17, 2, "1/3000");
                            manualMappingTable.Add(16, 3, "1/2000");
                            manualMappingTable.Add(15, 4, "1/1000");
                            manualMappingTable.Add(14, 5, "1/725");
                            manualMappingTable.Add(13, 6, "1/500");
                            manualMappingTable.Add(12, 7, "1/350");
                            manualMappingTable.Add(11, 8, "1/250");
                            manualMappingTable.Add(10, 9, "1/180");
                            manualMappingTable.Add(9, 10, "1/120");
                            manualMappingTable.Add(8, 11, "1/100");
                            manualMappingTable.Add(7, 12, "1/90");
                            manualMappingTable.Add(6, 13, "1/60");
                            manualMappingTable.Add(5, 14, "1/30");
                            manualMappingTable.Add(4, 15, "1/15");
                            manualMappingTable.Add(3, 16, "1/8");
                            manualMappingTable.Add(2, 17, "1/4");
                            manualMappingTable.Add(1, 18, "1/2");
                            manualMappingTable.Add(0, 19, "1");
                        }
                        break;
                    case "BD133":
                    case "BD75-1":
                    case "BD65-1":
                    case "BD75-5":
                    case "BD65-5":
                        // This group has a single table for both TV systems.
                        trackExposManual.Maximum = 22;
                        manualMappingTable.Add(21, 1, "1/10000");
                        manualMappingTable.Add(20, 2, "1/6000");
                        manualMappingTable.Add(19, 3, "1/3500");
                        manualMappingTable.Add(18, 4, "1/2500");
                        manualMappingTable.Add(17, 5, "1/1750");
                        manualMappingTable.Add(16, 6, "1/1250");
                        manualMappingTable.Add(15, 7, "1/1000");
                        manualMappingTable.Add(14, 8, "1/600");
                        manualMappingTable.Add(13, 9, "1/425");
                        manualMappingTable.Add(12, 10, "1/300");
                        manualMappingTable.Add(11, 11, "1/215");
                        manualMappingTable.Add(10, 12, "1/150");
                        manualMappingTable.Add(9, 13, "1/120");
                        manualMappingTable.Add(8, 14, "1/100");
                        manualMappingTable.Add(7, 15, "1/75");
                        manualMappingTable.Add(6, 16, "1/50");
                        manualMappingTable.Add(5, 17, "1/25");
                        manualMappingTable.Add(4, 18, "1/12");
                        manualMappingTable.Add(3, 19, "1/6");
                        manualMappingTable.Add(2, 20, "1/3");
                        manualMappingTable.Add(1, 21, "1/2");
                        manualMappingTable.Add(0, 22, "1");
                        break;
                    // The default table has no labels. Camera values rise from 2 to 40 over
                    // positions 1..15, matching the Maximum of 15. A stored "manual12" loads at
                    // position 4.
                    default:
                        // Any model not listed above, BD3070 included, gets this table.
                        trackExposManual.Maximum = 15;
                        manualMappingTable.Add(2, 1);
                        manualMappingTable.Add(6, 2);
                        manualMappingTable.Add(9, 3);
                        manualMappingTable.Add(12, 4);
                        manualMappingTable.Add(15, 5);
                        manualMappingTable.Add(18, 6);
                        manualMappingTable.Add(20, 7);
                        manualMappingTable.Add(22, 8);
                        manualMappingTable.Add(24, 9);
                        manualMappingTable.Add(27, 10);
                        manualMappingTable.Add(30, 11);
                        manualMappingTable.Add(33, 12);
                        manualMappingTable.Add(36, 13);
                        manualMappingTable.Add(38, 14);
                        manualMappingTable.Add(40, 15);
                        break;
                }
                #endregion
                #region Fixed Shutter
                
                fixedShutterMappingTable = new MappingTable();
                // The BD3070 branch keeps the designer range 1..16 of trackExposFixShutter, which
                // matches its sixteen entries.
                if (camera.CamModel.Contains("BD3070"))
                {
                    // Camera values rise with exposure time, from 1 for "1/10000" to 13332 for
                    // "1/0.75", so a stored "fixedshutter400" loads at position 11.
                    fixedShutterMappingTable.Add(1, 1, "1/10000");
                    fixedShutterMappingTable.Add(4, 2, "1/2500");
                    fixedShutterMappingTable.Add(6, 3, "1/1750");
                    fixedShutterMappingTable.Add(10, 4, "1/1000");
                    fixedShutterMappingTable.Add(24, 5, "1/425");
                    fixedShutterMappingTable.Add(47, 6, "1/215");
                    fixedShutterMappingTable.Add(67, 7, "1/150");
                    fixedShutterMappingTable.Add(100, 8, "1/100");
                    fixedShutterMappingTable.Add(133, 9, "1/75");
                    fixedShutterMappingTable.Add(200, 10, "1/50");
                    fixedShutterMappingTable.Add(400, 11, "1/25");
                    fixedShutterMappingTable.Add(833, 12, "1/12");
                    fixedShutterMappingTable.Add(1667, 13, "1/6");
                    fixedShutterMappingTable.Add(3333, 14, "1/3");
                    fixedShutterMappingTable.Add(6666, 15, "1/1.5");
                    fixedShutterMappingTable.Add(13332, 16, "1/0.75");
                }
                else
                {
                    // Minimum is set here for every model except BD3070; Maximum is chosen by the
                    // switch below.
                    trackExposFixShutter.Minimum = 1;
                    switch (camera.CamModel)
                    {
                        case "BD75-1":
                        case "BD65-1":
                        case "BD75-5":
                        case "BD65-5":
                            // These models keep a 13-step slider. Only the first thirteen entries
                            // added below, down to "1/50", can be reached.
                            trackExposFixShutter.Maximum = 13;
                            break;
                        default:
                            // The same condition is repeated in the if below, and both must change
                            // together. When it holds, the table ends with positions 18 and 19
                            // ("1/2", "1"). Otherwise it ends at position 18 ("1/1.5").
                            trackExposFixShutter.Maximum = (!options.FwVersion.Contains("201012") && camera.CamModel!="BD3370" && !camera.CamModel.Contains("BD4330") && !camera.CamModel.Contains("BD4370"))?19:18;
                            break;
                    }
                    // The first seventeen entries are common to every model except BD3070; only
                    // the tail after camera value 3333 depends on the condition below.
                    fixedShutterMappingTable.Add(1, 1, "1/10000");
                    fixedShutterMappingTable.Add(2, 2, "1/3500");
                    fixedShutterMappingTable.Add(4, 3, "1/2500");
                    fixedShutterMappingTable.Add(8, 4, "1/1250");
                    fixedShutterMappingTable.Add(16, 5, "1/600");
                    fixedShutterMappingTable.Add(23, 6, "1/425");
                    fixedShutterMappingTable.Add(33, 7, "1/300");
                    fixedShutterMappingTable.Add(46, 8, "1/215");
                    fixedShutterMappingTable.Add(66, 9, "1/150");
                    fixedShutterMappingTable.Add(83, 10, "1/120");
                    fixedShutterMappingTable.Add(100, 11, "1/100");
                    fixedShutterMappingTable.Add(133, 12, "1/75");
                    fixedShutterMappingTable.Add(200, 13, "1/50");
                    fixedShutterMappingTable.Add(400, 14, "1/25");
                    fixedShutterMappingTable.Add(833, 15, "1/12");
                    fixedShutterMappingTable.Add(1666, 16, "1/6");
                    fixedShutterMappingTable.Add(3333, 17, "1/3");
                    if (!options.FwVersion.Contains("201012") && camera.CamModel != "BD3370" && !camera.CamModel.Contains("BD4330") && !camera.CamModel.Contains("BD4370"))
                    {
                        fixedShutterMappingTable.Add(5000, 18, "1/2");
                        fixedShutterMappingTable.Add(10000, 19, "1");
                    }
                    else
                        fixedShutterMappingTable.Add(6666, 18, "1/1.5");
                }
                              

                #endregion

                // Both sliders start at position 1, and their labels are set by hand because
                // initMode keeps the ValueChanged handlers from updating them. The exposure switch
                // below may then move one of them.
                trackExposManual.Value = 1;
                lblExposManual.Text = manualMappingTable.GetRepresentation(trackExposManual.Value);
                trackExposFixShutter.Value = 1;
                lblExposFixShutter.Text = fixedShutterMappingTable.GetRepresentation(trackExposFixShutter.Value);
                // The stored string is compared in lower case. btOk_Click writes the same
                // keywords, appending the camera value for manual and fixed shutter.
                switch (options.Exposure.ToLower())
                {
                    // Checking rbExposAuto raises CheckedChanged, which runs
                    // rbExposuse_CheckedChanged even in initMode, so the slider enables follow the
                    // Auto rule. The other exposure buttons are wired to Click, which code does
                    // not raise.
                    case "auto": rbExposAuto.Checked = true; break;
                    case "flickerless": rbExposFlickerless.Checked = true; break;
                    case "autoiris": rbExposIris.Checked = true; break;
                    default:
                        {
                            // Works on a lower-case copy, so a stored "Manual12" is read the same
                            // as "manual12".
                            string value = options.Exposure.ToLower();
                            // A manual exposure is "manual" followed by the camera value. If the
                            // rest does not parse as an integer, the radio button is still checked
                            // but the slider stays at position 1.
                            if (value.Length >= 6 && value.Substring(0, 6) == "manual")
                            {
                                // Checking from code raises no Click, so the slider is enabled by
                                // hand below, and only when the number after "manual" parses.
                                rbExposManual.Checked = true;
                                int manualShutterValue = 0;
                                if (int.TryParse(value.Substring(6), out manualShutterValue))
                                {
                                    trackExposManual.Value = (int)manualMappingTable.GetInValueByExtValue(manualShutterValue);
                                    lblExposManual.Text = manualMappingTable.GetRepresentation(trackExposManual.Value);
                                    
                                    trackExposManual.Enabled = true;
                                }
                            }
                            else if (value != "multipleshutter" && value.Length > 12)
                            {
                                // Any string longer than twelve characters other than
                                // "multipleshutter" is read as fixed shutter. Convert.ToInt32
                                // throws FormatException when the rest is not a number, unlike the
                                // TryParse used for manual. Shorter strings and "multipleshutter"
                                // check no exposure button.
                                rbExposFixShut.Checked = true;
                                trackExposFixShutter.Value = (int)fixedShutterMappingTable.GetInValueByExtValue(Convert.ToInt32(value.Substring(12)));
                                lblExposFixShutter.Text = fixedShutterMappingTable.GetRepresentation(trackExposFixShutter.Value);

                                // Enabled by hand for the same reason as the manual slider:
                                // checking from code raises no Click.
                                trackExposFixShutter.Enabled = true;
                            }
                        }
                        break;
                }

                // NSX cameras get no mode choice. All exposure radio buttons are disabled and only
                // the minimum shutter slider stays live. btOk_Click matches this by always saving
                // "auto" for NSX.
                if (Camera_BD.IsNSX)
                {
                   rbExposFixShut.Enabled = rbExposAuto.Enabled = rbExposFlickerless.Enabled = rbExposIris.Enabled = rbExposManual.Enabled = false;
                    // Set after the stored-value test earlier in Load, so NSX always ends with a
                    // live minimum-shutter slider even when MinShutterSpeed was below Minimum.
                    trackExposMinShutSpeed.Enabled = true;
                }
                else if (camera.CamModel.Length >= 6 && !camera.CamModel.Contains("BD3070"))
                {
                    // Only names of six or more characters reach this, so five-character models
                    // such as BD133 take the else branch and keep these buttons.
                    rbExposFlickerless.Enabled = rbExposIris.Enabled = rbExposManual.Enabled = false;
                }
                else
                {
                    lblExposManual.Text = manualMappingTable.GetRepresentation(trackExposManual.Value);
                    lblExposFixShutter.Text = fixedShutterMappingTable.GetRepresentation(trackExposFixShutter.Value);
                }

                // This must stay after the block above, because it re-enables buttons that block
                // has just disabled.
                switch (camera.CamModel)
                {
                    case "BD4070":
                    case "BD4070H":
                        // Iris comes back only when FwVersion contains one of these two strings.
                        if (options.FwVersion.Contains("201007") || options.FwVersion.Contains("201012"))
                            rbExposIris.Enabled = true;
                        break;
                    case "BD2070":
                        rbExposIris.Enabled = true;
                        break;
                    case "BD75-1":
                    case "BD65-1":
                    case "BD75-5":
                    case "BD65-5":
                        // Leaves Auto, fixed shutter and manual enabled for these models;
                        // flickerless and iris stay disabled from the six-character rule above.
                        rbExposAuto.Enabled = rbExposFixShut.Enabled = rbExposManual.Enabled = true;
                        break;
                }

                // Indices must match the item order of cbImageRotate and the switch in btOk_Click:
                // 0 is "0", 1 is "flip", 2 is "mirror", 3 is "rotate". Any unrecognised value
                // shows as index 3. "unsupported" disables the combo, and btOk_Click then leaves
                // Rotation unchanged.
                switch (options.Rotation)
                {
                    case "unsupported":
                        // Index 0 keeps a valid item shown even though the combo is then disabled.
                        cbImageRotate.SelectedIndex = 0;
                        cbImageRotate.Enabled = false;
                        break;
                    case "0":
                        cbImageRotate.SelectedIndex = 0;
                        break;
                    case "flip":
                        cbImageRotate.SelectedIndex = 1;
                        break;
                    case "mirror":
                        cbImageRotate.SelectedIndex = 2;
                        break;
                    default:
                        cbImageRotate.SelectedIndex = 3;
                        break;
                }

                // This table serves the BD3070 manual white balance. It maps camera values 25..60
                // to positions 1..11, the designer range of trackWhiteBalManual. A stored
                // "manual45" loads at position 6.
                autoShutMinSpeedMappingTable = new MappingTable();
                autoShutMinSpeedMappingTable.Add(25, 1);
                autoShutMinSpeedMappingTable.Add(30, 2);
                autoShutMinSpeedMappingTable.Add(33, 3);
                autoShutMinSpeedMappingTable.Add(37, 4);
                autoShutMinSpeedMappingTable.Add(41, 5);
                autoShutMinSpeedMappingTable.Add(45, 6);
                autoShutMinSpeedMappingTable.Add(48, 7);
                autoShutMinSpeedMappingTable.Add(51, 8);
                autoShutMinSpeedMappingTable.Add(54, 9);
                autoShutMinSpeedMappingTable.Add(57, 10);
                autoShutMinSpeedMappingTable.Add(60, 11);

                // BD3070 keeps the designer range 1..11 of trackWhiteBalManual and shows one label
                // instead of separate red and blue gains.
                if (camera.CamModel.Length >= 6 && camera.CamModel.Contains("BD3070"))
                {
                    // On BD3070 the single lbWbManual caption replaces the red and blue captions.
                    lbWbManual.Visible = true;
                    lbWbBlue.Enabled = false;
                    lbWbRed.Enabled = false;
                    lbWbRed.Visible = false;
                    // The slider is still at its designer value 1 here, so the label shows the
                    // table entry for position 1 until the white-balance switch moves the slider.
                    lblWhiteBalManual.Text = autoShutMinSpeedMappingTable.GetRepresentation(trackWhiteBalManual.Value);
                    lbWbBlue.Visible = false;
                }
                else if (camera.CamModel.ToUpper() == "BD65-5" || camera.CamModel.ToUpper() == "BD75-5" || camera.CamModel.ToUpper() == "BD133" || camera.CamModel.ToUpper() == "BD65-1" || camera.CamModel.ToUpper() == "BD75-1" || camera.To<Camera>().IsNSX)   
                    {
                        // Earlier branches win, so a model in both this list and the firmware list
                        // below gets the 0..255 range. The To<Camera>() call gives the same NSX
                        // test as Camera_BD.
                        lbWbManual.Visible = false;
                        lbWbRed.Visible = true;
                        lbWbBlue.Visible = true;
                    
                        // Minimum and Maximum are set before Value, so the stored gain is checked
                        // against the new range. A gain such as 200 would throw against the
                        // designer range 1..11.
                        trackWhiteBalManual.Minimum = 0;
                        // 255 is also the largest value that the byte casts in btOk_Click can
                        // hold.
                        trackWhiteBalManual.Maximum = 255;
                        trackWhiteBalManual.SmallChange = 1;
                        trackWhiteBalManual.LargeChange = 10;
                        trackWhiteBalManual.TickFrequency = 5;
                        // Setting Value raises ValueChanged, but initMode stops the handler, which
                        // is why the label is written by hand on the next line.
                        trackWhiteBalManual.Value = options.WBRedGain;
                        lblWhiteBalManual.Text = options.WBRedGain.ToString();
                        lbBGainVal.Text = options.WBBlueGain.ToString();

                        trackBlueGain.Minimum = 0;
                        trackBlueGain.Maximum = 255;
                        trackBlueGain.SmallChange = 1;
                        trackBlueGain.LargeChange = 10;
                        trackBlueGain.TickFrequency = 5;
                        trackBlueGain.Value = options.WBBlueGain;
                    }
                    else if (camera.CamModel.Contains("BD2070") || firmwareDate >= 201012 || options.FwVersion.Contains("201007") || camera.CamModel == "BD3370" || camera.CamModel == "BD3570" || camera.CamModel == "BD4570" || camera.CamModel == "BD3570RC")
                    {                         
                        // The condition of this branch is repeated word for word in the enable
                        // rules further down; the two lists go together when a model is added or
                        // removed.
                        lbWbManual.Visible = false;
                        
                        lbWbRed.Visible = true;
                        lbWbBlue.Visible = true;

                        trackWhiteBalManual.Minimum = 0;
                        // Range 0..127 with a tick on every step. A model that matches none of
                        // these branches keeps the designer range 1..11.
                        trackWhiteBalManual.Maximum = 127;
                        trackWhiteBalManual.SmallChange = 1;
                        trackWhiteBalManual.LargeChange = 10;
                        trackWhiteBalManual.TickFrequency = 1;
                        trackWhiteBalManual.Value = options.WBRedGain;
                        lblWhiteBalManual.Text = options.WBRedGain.ToString();
                        lbBGainVal.Text = options.WBBlueGain.ToString();

                        trackBlueGain.Minimum = 0;
                        trackBlueGain.Maximum = 127;
                        trackBlueGain.SmallChange = 1;
                        trackBlueGain.LargeChange = 10;
                        trackBlueGain.TickFrequency = 1;
                        trackBlueGain.Value = options.WBBlueGain;
                    }
                


                // Compared in lower case. A stored value that matches no case and does not start
                // with "manual" leaves every white-balance button unchecked.
                switch (options.WhiteBalance.ToLower())
                {
                    case "auto": rbWhiteBalAuto.Checked = true; break;
                    case "fixed_indoor":
                        rbWhiteBalIndoor.Checked = true; break;
                    case "fixed_outdoor":
                        rbWhiteBalOutdoor.Checked = true; break;
                    // btOk_Click writes "ATW" in upper case. The ToLower above is what lets it
                    // load back as "atw".
                    case "atw":
                        rbWhiteBalATW.Checked = true; break;
                    default:
                        {
                            string value = options.WhiteBalance.ToLower();
                            // Gain-based models store manual white balance as plain "manual", with
                            // the gains kept in WBRedGain and WBBlueGain. BD3070 stores "manual"
                            // plus a camera value.
                            if (value.Length >= 6 && value.Substring(0, 6) == "manual")
                            {
                                // Checking from code raises no Click, so rbWhiteBalans_Click does
                                // not run and the enables are set here instead.
                                rbWhiteBalManual.Checked =trackWhiteBalManual.Enabled= true;

                                if (camera.CamModel.Contains("BD3070"))
                                {
                                    // Convert.ToInt32 throws FormatException when the text after
                                    // "manual" is not a number.
                                    trackWhiteBalManual.Value = (int)autoShutMinSpeedMappingTable.GetInValueByExtValue(Convert.ToInt32(value.Substring(6)));
                                    lblWhiteBalManual.Text = autoShutMinSpeedMappingTable.GetRepresentation(trackWhiteBalManual.Value);
                                    lbWbManual.Visible =lbWbManual.Enabled= true;
                                    lbWbBlue.Enabled  =false;
                                    lbWbRed.Enabled =false;
                                    lbWbRed.Visible = false;

                                }
                                else if (camera.CamModel.Contains("BD2070") || options.FwVersion.Contains("201012") || options.FwVersion.Contains("201007") || camera.CamModel == "BD133" || camera.CamModel =="BD3370" || camera.CamModel.Contains("BD4330") || camera.CamModel.Contains("BD4370") || camera.CamModel=="BD3570RC")
                                {
                                    // This list differs from the one that set the gain ranges: it
                                    // adds BD133, BD4330 and BD4370, leaves out BD3570 and BD4570,
                                    // and tests FwVersion text instead of the firmware date.
                                    lbWbManual.Visible = false;
                                    lbWbRed.Visible = true;
                                    lbWbBlue.Visible = true;
                                    lbWbBlue.Enabled = true;
                                    lbWbRed.Enabled=true;
                                    trackWhiteBalManual.Enabled = true;
                                    trackBlueGain.Enabled = true;
                                }
                            }
                        }
                        break;
                }

                // These rules run after the stored white balance has been shown. They decide which
                // modes the user may switch to, not which one is displayed.
                if (camera.CamModel.Length >= 6 && camera.CamModel.Contains("BD3070"))
                {
                    // Only ATW is disabled; the other white-balance buttons keep their current
                    // state.
                    rbWhiteBalATW.Enabled = false;
                }
                else if (camera.CamModel.ToUpper() == "BD65-5" || camera.CamModel.ToUpper() == "BD75-5" || camera.CamModel.ToUpper() == "BD133" || camera.CamModel.ToUpper() == "BD65-1" || camera.CamModel.ToUpper() == "BD75-1")
                {
                    // The gain labels are refreshed from options because these models show raw
                    // gains, whichever mode was stored.
                    rbWhiteBalATW.Enabled = rbWhiteBalAuto.Enabled = rbWhiteBalIndoor.Enabled = rbWhiteBalManual.Enabled = rbWhiteBalOutdoor.Enabled = true;
                    lblWhiteBalManual.Text = options.WBRedGain.ToString();
                    lbBGainVal.Text = options.WBBlueGain.ToString();
                }
                else
                {
                    // Indoor and outdoor are never re-enabled on this path; manual may be, by the
                    // test below.
                    rbWhiteBalIndoor.Enabled = rbWhiteBalOutdoor.Enabled = rbWhiteBalManual.Enabled = false;
                    // ATW stays enabled when FwVersion contains 201007 or the model is BD3370.
                    // Otherwise it is disabled for BD4070 models and for firmware dates before
                    // 201012.
                    if (!options.FwVersion.Contains("201007") && camera.CamModel!="BD3370")
                    {
                        if ((camera.CamModel.Contains("BD4070") || firmwareDate < 201012))
                        rbWhiteBalATW.Enabled = false;
                    }
                    if (camera.CamModel.Contains("BD2070") || firmwareDate >= 201012 || options.FwVersion.Contains("201007") || camera.CamModel == "BD3370" || camera.CamModel == "BD3570" || camera.CamModel == "BD4570" || camera.CamModel == "BD3570RC")
                    {
                        rbWhiteBalManual.Enabled = true;
                    }
                }

                // This must come last, because it overrides the disabling applied to these models
                // in the else branch above.
                if (new string[] { "BD4070DV", "BD4070R" }.Contains(camera.CamModel))
                {
                    rbWhiteBalManual.Enabled = true;
                    rbWhiteBalATW.Enabled = true;
                }

                // Combo indices 0..4 map to "off" and "1".."4", here and in btOk_Click. Any other
                // value disables the combo, and btOk_Click then keeps the stored value.
                switch (options.FunctionWDR.ToLower())
                {
                    // The stored text is lower-cased first, so "OFF" also selects index 0.
                    case "off": cbFunctionWDR.SelectedIndex = 0; break;
                    case "1": cbFunctionWDR.SelectedIndex = 1; break;
                    case "2": cbFunctionWDR.SelectedIndex = 2; break;
                    case "3": cbFunctionWDR.SelectedIndex = 3; break;
                    case "4": cbFunctionWDR.SelectedIndex = 4; break;
                    default: cbFunctionWDR.Enabled = false; break;
                }

                // With two noise-reduction levels, the combo becomes off/on. Calling RemoveAt(1)
                // twice drops the second and third designer items, because the list shifts after
                // the first removal. The added "on" item becomes index 1.
                if (options.Function3DNRItemsCount == 2)
                {
                    cbFunction3DNR.Items.RemoveAt(1);
                    cbFunction3DNR.Items.RemoveAt(1);
                    cbFunction3DNR.Items.Add(Messages.OnState);
                }
                switch (options.Function3DNR.ToLower())
                {
                    case "off": cbFunction3DNR.SelectedIndex = 0; break;
                    case "low": cbFunction3DNR.SelectedIndex = 1; break;
                    case "high": cbFunction3DNR.SelectedIndex = 2; break;
                    // "low" and "on" both load as index 1. btOk_Click tells them apart through
                    // Function3DNRItemsCount.
                    case "on": cbFunction3DNR.SelectedIndex = 1; break;
                    default: cbFunction3DNR.Enabled = false; break;
                }


                // An empty FunctionIR disables the combo, and btOk_Click then leaves the stored
                // value unchanged.
                cbFunctionIR.Enabled = options.FunctionIR != "";
                // BD4330 and BD4370 keep all six designer items and gain "smart"; other models may
                // lose three items in the else branch.
                if (camera.CamModel.Contains("BD4330") || camera.CamModel.Contains("BD4370"))
                {
                    // "smart" becomes index 6, after the six designer items, matching case 6 here
                    // and in btOk_Click.
                    this.cbFunctionIR.Items.Add("smart");
                    // A stored value matching no case leaves the combo with no selection. The
                    // switch in btOk_Click then matches no case and keeps the stored value.
                    if(cbFunctionIR.Enabled)
                        switch (options.FunctionIR.ToLower())
                        {
                            case "auto": cbFunctionIR.SelectedIndex = 0; break;
                            case "manualon": cbFunctionIR.SelectedIndex = 1; break;
                            case "manualoff": cbFunctionIR.SelectedIndex = 2; break;
                            case "lightsensor": cbFunctionIR.SelectedIndex = 3; break;
                            case "lighton": cbFunctionIR.SelectedIndex = 4; break;
                            case "lightoff": cbFunctionIR.SelectedIndex =5; break;
                            case "smart": cbFunctionIR.SelectedIndex=6; break;
                        }
                    
                }
                else
                {
                    // Removes the last three designer items from the highest index down, so each
                    // RemoveAt still addresses the intended item. Indices 0..2 remain.
                    if (camera.CamModel.Length >= 6 && !camera.CamModel.Contains("BD2070") && !camera.CamModel.Contains("BD4070"))
                    {
                        cbFunctionIR.Items.RemoveAt(5);
                        cbFunctionIR.Items.RemoveAt(4);
                        cbFunctionIR.Items.RemoveAt(3);
                    }
                    if (cbFunctionIR.Enabled)
                        switch (options.FunctionIR.ToLower())
                        {
                            case "auto": cbFunctionIR.SelectedIndex = 0; break;
                            case "manualon": cbFunctionIR.SelectedIndex = 1; break;
                            case "manualoff": cbFunctionIR.SelectedIndex = 2; break;
                            case "lightsensor": cbFunctionIR.SelectedIndex = 3; break;
                            case "lighton": cbFunctionIR.SelectedIndex = 4; break;
                            case "lightoff": cbFunctionIR.SelectedIndex = 5; break;
                        }
                }
                // hasBLC is asked of the camera viewed as a Camera.
                if (!(camera as Camera).hasBLC())
                {
                    // Hiding the checkbox does not stop it being loaded below or saved in
                    // btOk_Click, which writes BLC from it on every model.
                    checkBoxBLC.Visible = label11.Visible = false;
                }
                checkBoxBLC.Checked = options.BLC;

                if(((int)camera.SpecialParams.StreamDisplayState & 2/*Device supports change format display*/) != 2)//the camera does not support this option, you need to disable the panel                    
                {
                    // Disabling the group still leaves one of its radio buttons checked below, and
                    // btOk_Click writes that state onto SpecialParams either way.
                    gbVideoStreamSettings.Enabled = false;
                }

                // The display radio buttons reflect the DisplayAlwaysInMpeg4 flag. btOk_Click
                // writes this state onto camera.SpecialParams, not into options.
                if ((camera.SpecialParams.StreamDisplayState & VideoSource.VideoStreamDisplayState.Stretch) == VideoSource.VideoStreamDisplayState.Stretch)
                {
                    rbVideoAlwaysDisplay.Checked = true;
                }
                else
                    rbVideoNotDisplay.Checked = true;

                // The scale group is usable only when the camera reports ImageCropSupported. The
                // chosen mode comes from the CropEnabled flag.
                gbScaleSettings.Enabled = (camera.SpecialParams.IsImageCropEnabled & VideoSource.ImageCrop.ImageCropSupported) == VideoSource.ImageCrop.ImageCropSupported;
                        
                // Crop or field is chosen from the Crop flag even when the group is disabled.
                if ((camera.SpecialParams.IsImageCropEnabled & VideoSource.ImageCrop.Crop) == VideoSource.ImageCrop.Crop)
                    this.rbCrop.Checked = true;
                else
                    this.rbField.Checked = true;
                // When portrait mode is Enabled, it is the only choice offered. Otherwise the user
                // picks Disabled or Automatic. btOk_Click writes back only those two, so an
                // Enabled state is left as it is.
                if (options.PortraitMode != PortraitModeState.Enabled)
                {
                    // Item text comes from GetName, the same text btOk_Click compares the
                    // selection against.
                    cbResolutionRotation.Items.Add(PortraitModeState.Disabled.GetName());
                    cbResolutionRotation.Items.Add(PortraitModeState.Automatic.GetName());
                }
                else
                    cbResolutionRotation.Items.Add(PortraitModeState.Enabled.GetName());

                // Selection matches by the GetName text, which has to equal one of the items just
                // added.
                cbResolutionRotation.SelectedItem = options.PortraitMode.GetName();
                // Cleared before isLoad, so from here the guarded handlers write user changes into
                // options.
                initMode = false;
            }
            // Cleared on every path, including when options is null.
            isLoad = false;
        }

        /// <summary>
        /// Copies every control back into options. Any exception is published and swallowed.
        /// DialogResult is set only after the last step, so a failure leaves the dialog open with
        /// options partly updated.
        /// </summary>
        private void btOk_Click(object sender, EventArgs e)
        {
            try
            {
                #region получение значений похождения изображения
                // Rotation is written only when supported, so "unsupported" survives a save.
                if (options.Rotation != "unsupported")
                {
                    // Indices follow the item order of cbImageRotate. Load always selects an item,
                    // so the switch has a case for the current index.
                    switch (cbImageRotate.SelectedIndex)
                    {
                        case 0: options.Rotation = "0";
                            break;
                        case 1: options.Rotation = "flip";
                            break;
                        case 2: options.Rotation = "mirror";
                            break;
                        case 3: options.Rotation = "rotate";
                            break;
                    };
                }
                #endregion

                #region получение значений экспозиции
                // NSX cameras always save "auto", whatever radio button is checked, because Load
                // disables the exposure radio buttons for them.
                if (rbExposAuto.Checked || Camera_BD.IsNSX)
                {
                    // MinShutterSpeed is saved only with Auto; the other modes leave the stored
                    // value as it was.
                    options.Exposure = "auto";
                    if (trackExposMinShutSpeed.Enabled)
                    options.MinShutterSpeed = (int)minShutterSpeedMappingTable.GetExtValueByInValue(trackExposMinShutSpeed.Value);
                }
                else if (rbExposFlickerless.Checked)
                {
                    // Flickerless and auto-iris carry no slider value, so only the keyword is
                    // stored.
                    options.Exposure = "flickerless";
                }
                else if (rbExposIris.Checked)
                {
                    options.Exposure = "autoiris";
                }
                else if (rbExposManual.Checked)
                {
                    // The slider position is turned back into the camera value, so position 4 on
                    // the default table saves "manual12".
                    options.Exposure = "manual" + manualMappingTable.GetExtValueByInValue(trackExposManual.Value).ToString();
                }
                else if (rbExposFixShut.Checked)
                {
                    // Produces the "fixedshutter" plus value form that Load parses with
                    // Substring(12). Generic position 11 saves "fixedshutter100".
                    options.Exposure = "fixedshutter" + fixedShutterMappingTable.GetExtValueByInValue(trackExposFixShutter.Value).ToString();
                }
                #endregion

                #region получение значения баланса белого
                // Exactly one white-balance button is expected to be checked. If none is,
                // WhiteBalance keeps its stored value.
                if (rbWhiteBalAuto.Checked)
                {
                    options.WhiteBalance = "auto";
                }
                else if (rbWhiteBalIndoor.Checked)
                {
                    options.WhiteBalance = "fixed_indoor";
                }
                else if (rbWhiteBalOutdoor.Checked)
                {
                    options.WhiteBalance = "fixed_outdoor";
                }
                else if (rbWhiteBalATW.Checked)
                {
                    options.WhiteBalance = "ATW";
                }
                else if (rbWhiteBalManual.Checked)
                {
                    // Plain "manual" is written first. BD3070 appends a camera value, and the
                    // other models keep their gains in separate fields.
                    options.WhiteBalance = "manual";
                    if (camera.CamModel.Contains("BD3070"))
                    {
                        // For BD3070 the value travels inside the string, so position 6 saves
                        // "manual45".
                        options.WhiteBalance += autoShutMinSpeedMappingTable.GetExtValueByInValue(trackWhiteBalManual.Value).ToString();
                    }
                    else
                    {
                        // Gains are stored only when both sliders are enabled, so a model without
                        // these sliders keeps its previous gains.
                        if (trackBlueGain.Enabled&&trackWhiteBalManual.Enabled)
                        {
                            // The byte casts fit the 0..255 and 0..127 ranges Load gives the gain
                            // models.
                            options.WBBlueGain = (byte)trackBlueGain.Value;
                            options.WBRedGain = (byte)trackWhiteBalManual.Value;
                        }
                    }
                }
                #endregion

                #region качество видеопотока
                // Load always checks a format button, so one branch normally runs; with none
                // checked VideoFormat would keep its value.
                if (rbMJpeg.Checked)
                {
                    options.VideoFormat = StreamFormat.MJPEG;
                }
                else if (rbMPEG4.Checked)
                {
                    options.VideoFormat = StreamFormat.MPEG4;
                }
                else if (rbH264.Checked)
                {
                    options.VideoFormat = StreamFormat.H264;
                }

                // Audio format and bitrate are taken from the audio control whatever video format
                // is chosen.
                options.AudioFormat = this.audioSettings.GetAudioAudioFormat();
                options.AudioBitrate = this.audioSettings.GetAudioBitrate();

                #endregion

                #region fps

                // A zero MaxFrameRate skips this whole section, so FrameRate and the skip fields
                // keep their values.
                if (options.MaxFrameRate != 0)
                {
                    // FillFPS builds the cbFrameRate items from fpsValues in the same order, so
                    // the combo index picks the matching unrounded rate.
                    options.FrameRate = fpsValues[cbFrameRate.SelectedIndex];
                    // For H.264 and MJPEG, a nonzero FrameRate_h264_1 or FrameRate_mjpeg means the
                    // rate itself is stored. Otherwise the rate is stored as a frame skip. MPEG-4
                    // always uses a frame skip.
                    int frameSkip = options.GetSkipFrameByFrameRate(options.FrameRate,camera.CamModel);
                    // Example: fpsValues {5, 10, 15, 30} with the last item selected stores 30;
                    // for H.264 with a zero FrameRate_h264_1, the skip that
                    // GetSkipFrameByFrameRate gives for 30 is stored instead.
                    if (options.VideoFormat == StreamFormat.H264)
                    {
                        if (options.FrameRate_h264_1 != 0)
                            options.FrameRate_h264_1 = options.FrameRate;
                        else
                        options.FrameSkip_H264 = frameSkip;
                    }
                    else if (options.VideoFormat == StreamFormat.MPEG4)
                        options.FrameSkip_MPEG4 = frameSkip;
                    else if (options.VideoFormat == StreamFormat.MJPEG)
                    {
                        if (options.FrameRate_mjpeg != 0)
                            options.FrameRate_mjpeg = options.FrameRate;
                        else
                            options.FrameSkip_MJPEG = frameSkip;
                    }
                }
                #endregion

                // The transport is written only for RTSP. Choosing HTTP leaves the previous TCP or
                // UDP choice stored.
                options.RtspEnabled = rbRtspUdp.Checked || rbRtspTcp.Checked;
                if (options.RtspEnabled)
                    options.TransportProtocolType = rbRtspTcp.Checked ? NET_PROTOCOL_TYPE.TCP : NET_PROTOCOL_TYPE.UDP;

                #region Advanced setting
                // Each advanced combo is saved only while enabled. Load disables the WDR and 3DNR
                // combos when it does not recognise their stored value, and the IR combo when its
                // value is empty.
                if (cbFunctionWDR.Enabled)
                {
                    switch (cbFunctionWDR.SelectedIndex)
                    {
                        case 0: options.FunctionWDR = "off"; break;
                        case 1: options.FunctionWDR = "1"; break;
                        case 2: options.FunctionWDR = "2"; break;
                        case 3: options.FunctionWDR = "3"; break;
                        case 4: options.FunctionWDR = "4"; break;
                    }
                }
                if (cbFunction3DNR.Enabled)
                    switch (cbFunction3DNR.SelectedIndex)
                    {
                        case 0: options.Function3DNR = "off"; break;
                        // With two levels, index 1 is the "on" item that Load added.
                        case 1: options.Function3DNR = options.Function3DNRItemsCount == 2 ? "on" : "low"; break;
                        case 2: options.Function3DNR = "high"; break;
                    }
                // The model split mirrors Load, which adds "smart" as index 6 only for BD4330 and
                // BD4370.
                if (cbFunctionIR.Enabled)
                {
                    if (camera.CamModel.Contains("BD4330") || camera.CamModel.Contains("BD4370"))
                    {
                        switch (cbFunctionIR.SelectedIndex)
                        {
                            case 0: options.FunctionIR = "auto"; break;
                            case 1: options.FunctionIR = "manualon"; break;
                            case 2: options.FunctionIR = "manualoff"; break;
                            case 3: options.FunctionIR = "lightsensor"; break;
                            case 4: options.FunctionIR = "lighton"; break;
                            case 5: options.FunctionIR = "lightoff"; break;
                            case 6: options.FunctionIR = "smart"; break;
                        }
                    }
                    else
                        switch (cbFunctionIR.SelectedIndex)
                        {
                            case 0: options.FunctionIR = "auto"; break;
                            case 1: options.FunctionIR = "manualon"; break;
                            case 2: options.FunctionIR = "manualoff"; break;
                            case 3: options.FunctionIR = "lightsensor"; break;
                            case 4: options.FunctionIR = "lighton"; break;
                            case 5: options.FunctionIR = "lightoff"; break;
                        }
                }
                options.BLC = checkBoxBLC.Checked;
                // Display and crop go to camera.SpecialParams, not to options, and are written
                // whether or not their groups were enabled.
                if (rbVideoNotDisplay.Checked)
                    camera.SpecialParams.StreamDisplayState = VideoStreamDisplayState.Resize;
                else
                    camera.SpecialParams.StreamDisplayState = VideoStreamDisplayState.Stretch;
                if (rbCrop.Checked)
                    camera.SpecialParams.IsImageCropEnabled = ImageCrop.Crop;
                else
                    camera.SpecialParams.IsImageCropEnabled = ImageCrop.Field;

                // Needs a selected item. Load selects by name, and a null SelectedItem here throws
                // into the catch below, leaving the dialog open.
                string name = cbResolutionRotation.SelectedItem.ToString();
                if (name == PortraitModeState.Disabled.GetName())
                    options.PortraitMode = PortraitModeState.Disabled;
                else if (name == PortraitModeState.Automatic.GetName())
                    options.PortraitMode = PortraitModeState.Automatic;
                #endregion

                // Setting DialogResult on a modal form closes it and tells the caller that OK was
                // pressed.
                DialogResult = System.Windows.Forms.DialogResult.OK;
            }
            catch (Exception ex)
            {
                // The exception is published and not rethrown, so the dialog stays open and
                // DialogResult is unchanged.
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// In this dialog, H.264 and MPEG-4 need an RTSP transport, and UDP is chosen when neither
        /// RTSP button is checked. Checking rbRtspUdp also raises
        /// rbTransportProtocol_CheckedChanged.
        /// </summary>
        private void SetTransportProtocol()
        {
            // An existing TCP or UDP choice is kept; only a fully cleared RTSP pair is changed.
            if (rbH264.Checked || rbMPEG4.Checked)
                if (!rbRtspUdp.Checked && !rbRtspTcp.Checked)
                    rbRtspUdp.Checked = true;
        }

        /// <summary>
        /// The combo index is the CompressionLevel, and cbQuality_SelectedIndexChanged does the
        /// reverse. The level has to index one of the three designer items.
        /// </summary>
        private void SetQuality()
        {
            // For H.264 and MPEG-4 the quality combo is left untouched; the caller hides it.
            if (rbMJpeg.Checked)
                cbQuality.SelectedIndex = (int)options.CompressionLevel;
        }

        /// <summary>
        /// Shows the bitrate of the checked format. Firmware whose version contains 201012 or
        /// 201007 gets a fixed list in place of the designer items.
        /// </summary>
        private void SetBitrate()
        {
            string currBitrate = "";
            if (rbH264.Checked)
                currBitrate = options.Bitrate_H264.ToString();
            else if (rbMPEG4.Checked)
                currBitrate = options.Bitrate_MPEG4.ToString();
            else
                currBitrate = options.Bitrate_MJPEG.ToString();
            // Clearing drops the designer items, so this firmware shows only the five fixed values
            // plus any stored value added below.
            if (options.FwVersion.Contains("201012") || options.FwVersion.Contains("201007"))
            {
                cbBitrate.Items.Clear();
                cbBitrate.Items.Add("8192");
                cbBitrate.Items.Add("6144");
                cbBitrate.Items.Add("4096");
                cbBitrate.Items.Add("2048");
                cbBitrate.Items.Add("1024");
            }
            // A stored bitrate missing from the list is added so that SelectedItem can find it.
            // Items compare as strings. A value of 0 is never added.
            if (!cbBitrate.Items.Contains(currBitrate) && currBitrate != null && currBitrate != "" && currBitrate != "0")
                cbBitrate.Items.Add(currBitrate);
            // Setting SelectedItem raises cbBitrate_SelectedIndexChanged when the selection
            // changes. After loading, that handler writes the same value back into the checked
            // format's bitrate.
            cbBitrate.SelectedItem = currBitrate;

        }

        /// <summary>
        /// oldValue is the resolution text selected before a format switch, and is null while
        /// loading.
        /// </summary>
        private void SetResolution(string oldValue=null)
        {
            // This local list hides the string[] field of the same name. It holds parsed copies of
            // the combo items, in order.
            var resolutions= new List<VideoResolution>(10);
            // Every combo item is parsed into a VideoResolution so sizes can be compared by pixel
            // area.
            foreach (string i in cbVideoResolution.Items)
            {
                resolutions.Add(new VideoResolution(i));
            }
            VideoResolution res=new VideoResolution();
            // While loading, the stored resolution of the checked format is used as it is. If it
            // is not among the items, the selection falls back to index 0 further down.
            if (isLoad)
            {
                // Only the checked format's stored text is used; the other formats' stored sizes
                // are not consulted.
                if (rbH264.Checked)
                {
                    res = new VideoResolution(options.ResolutionRepresentation_H264);
                }
                else if (rbMPEG4.Checked)
                {
                    res = new VideoResolution(options.ResolutionRepresentation_MPEG4);
                }
                else
                {
                    res = new VideoResolution(options.ResolutionRepresentation_MJPEG);
                }
            }
            else
            {
               
                // Text that cannot be parsed is published and replaced by the last item, so the
                // search below still has a target.
                try{ 
                    res = new VideoResolution(oldValue);
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new ParseResolutionException(ex));
                    if (resolutions.Count>0)
                        res = resolutions[resolutions.Count-1];            
                }
                // Picks the item whose pixel area is closest to the old one, stopping at the first
                // exact match. On a tie the earlier item wins, because the test is strict. For an
                // old 1280x720 (921,600 pixels) against 704x576 and 1920x1080, the differences are
                // 516,096 and 1,152,000, so 704x576 is chosen. Requires at least one item in the
                // combo.
                int val = Math.Abs(resolutions[0].Width * resolutions[0].Height - res.Width * res.Height);
                int index = 0;
                for (int i = 0; i < resolutions.Count; i++)
                {
                    int temp = Math.Abs(resolutions[i].Width * resolutions[i].Height - res.Width * res.Height);
                    // An exact area match ends the search at once, even if a later item would also
                    // match.
                    if (temp == 0)
                    {
                        index = i;
                        break;
                    }
                    else if (temp < val)
                    {
                        val = temp;
                        index = i;
                    }
                }
                res = resolutions[index];
                if (rbH264.Checked)
                {
                    // The matched size is stored for the checked format only.
                    options.ResolutionRepresentation_H264 = res.Representation;
                }
                else if (rbMPEG4.Checked)
                {
                    options.ResolutionRepresentation_MPEG4 = res.Representation;
                }
                else
                {
                    options.ResolutionRepresentation_MJPEG = res.Representation;
                }
            }
            // When the selection changes, this raises cbVideoResolution_SelectedIndexChanged,
            // which outside initMode stores ResolutionRepresentation and calls FillFPS; FillFPS
            // then runs a second time at the end of this method.
            cbVideoResolution.SelectedItem = res.Representation;
            // When the wanted text is not an item, nothing gets selected, and the first item is
            // taken instead.
            if (cbVideoResolution.SelectedItem == null)
                cbVideoResolution.SelectedIndex = 0;
            // The frame-rate list depends on resolution, so it is rebuilt after every resolution
            // change.
            FillFPS();            
        }

        /// <summary>
        /// Resets only formats that already have a resolution. An UndefinedRepresentation stays
        /// undefined. BD75-5 gets the "d1" size of the current TV system instead of 1280x720.
        /// </summary>
        private void btDefaultVideoSettings_Click(object sender, EventArgs e)
        {
            if (options.ResolutionRepresentation_H264 != VideoResolution.UndefinedRepresentation)
                options.ResolutionRepresentation_H264 = camera.CamModel.Contains("BD75-5") ? VideoResolution.GetResolutionByName("d1", options.TVSystem).Representation : "1280x720";
            if (options.ResolutionRepresentation_MPEG4 != VideoResolution.UndefinedRepresentation)
                options.ResolutionRepresentation_MPEG4 = "1280x720";
            if (options.ResolutionRepresentation_MJPEG != VideoResolution.UndefinedRepresentation)
                options.ResolutionRepresentation_MJPEG = camera.CamModel.Contains("BD75-5") ? VideoResolution.GetResolutionByName("d1", options.TVSystem).Representation : "1280x720";

            // The audio defaults are applied to the audio control; btOk_Click later copies that
            // control into options.
            audioSettings.SetDefaultAudioSettings();
            // Bitrates and compression level go straight into options. The bitrate and quality
            // combos are not reselected here; they pick up these values when SetBitrate and
            // SetQuality next run on a format switch.
            options.Bitrate_H264 = 2048;
            options.Bitrate_MPEG4 = 2048;
            options.CompressionLevel = 1;

            // Index 0 is saved as rotation "0" by btOk_Click, unless Rotation is "unsupported".
            cbImageRotate.SelectedIndex = 0;

            // These are slider positions, not camera values, and each must fit every model's
            // range. 4 is the smallest Maximum of any minimum-shutter branch, and position 7 of
            // the generic fixed-shutter table is "1/300".
            trackExposMinShutSpeed.Value = 4;
            // Position 6 stands for different camera values per table: 18 on the default manual
            // table, and 12, labelled "1/425", on BD3570 PAL.
            trackExposManual.Value = 6;
            // On BD3070 the same position is camera value 67, labelled "1/150".
            trackExposFixShutter.Value = 7;

            // Checking Auto raises rbExposuse_CheckedChanged, which enables only the
            // minimum-shutter slider when MinShutterSpeed allows. The three Value assignments
            // above raise ValueChanged, and since initMode is clear their labels update.
            rbExposAuto.Checked = true;
            // Position 6 is camera value 45 on BD3070 and a gain of 6 on the gain-based models.
            trackWhiteBalManual.Value = 6;
            // Checking from code raises no Click, so the gain sliders keep their current enabled
            // state.
            rbWhiteBalAuto.Checked = true;
            // Checking UDP also runs rbTransportProtocol_CheckedChanged.
            rbRtspUdp.Checked = true;
        }

        /// <summary>
        /// Rebuilds the frame-rate combo for options.Resolution. While loading, the stored
        /// FrameRate is shown. Otherwise the rate nearest the current selection is picked and
        /// written back into options.FrameRate.
        /// </summary>
        private void FillFPS()
        {
            // The list depends on options.Resolution, so callers set the resolution before calling
            // this.
            fpsValues = options.GetAvailibleFPS(options.Resolution);
            float initFrameRate;
            if (isLoad == true)
            {
                // While loading, the stored rate is shown without a nearest-value search and
                // without being written back.
                initFrameRate = options.FrameRate;
            }
            else
            {
                try
                {
                    // With nothing selected, SelectedItem is null and this throws. The catch then
                    // starts from the last listed rate.
                    initFrameRate = float.Parse(cbFrameRate.SelectedItem.ToString());
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new ParseFPSException(ex));
                    initFrameRate = fpsValues[fpsValues.Length - 1];
                }
                // Same nearest-value search as SetResolution. An old 25 against {5, 10, 15, 30}
                // gives differences 20, 15, 10 and 5, and picks 30. Requires a non-empty
                // fpsValues.
                float val = Math.Abs(initFrameRate - fpsValues[0]);
                int index = 0;
                for (int i = 0; i < fpsValues.Length; i++)
                {
                    float temp = Math.Abs(initFrameRate - fpsValues[i]);
                    if (temp == 0)
                    {
                        index = i;
                        break;
                    }
                    else if (temp < val)
                    {
                        val = temp;
                        index = i;
                    }
                }
                initFrameRate = fpsValues[index];
                // Only this path writes FrameRate; btOk_Click later replaces it with the rate at
                // the selected index.
                options.FrameRate = initFrameRate;
            }
            // Items are rebuilt from scratch on every call, so repeated calls never pile up
            // duplicates.
            cbFrameRate.Items.Clear();

            foreach (var item in fpsValues)
            {
                // Items and the selection below are both rounded with Math.Round to one decimal as
                // boxed doubles, so equal rates compare equal when SelectedItem searches the list.
                cbFrameRate.Items.Add(Math.Round((float)item, 1));
            }
            // cbFrameRate has no change handler, so selecting here affects nothing else.
            cbFrameRate.SelectedItem = Math.Round(initFrameRate, 1);
            // A rate not in the list, such as a stored FrameRate that the current resolution
            // lacks, falls back to the last entry.
            if (cbFrameRate.SelectedItem == null)
                cbFrameRate.SelectedItem = Math.Round(fpsValues[fpsValues.Length - 1], 1);
        }

        /// <summary>
        /// Shared by all three format buttons. A switch also raises CheckedChanged on the button
        /// being unchecked, so the work is guarded by rb.Checked and runs once.
        /// </summary>
        private void rbVideoFormat_CheckedChanged(object sender, EventArgs e)
        {
            // sender is always one of the three format buttons, all wired to this handler.
            RadioButton rb = (RadioButton)sender;
            if (rb.Checked)
            {
                // Order matters: the transport and bitrate are settled first, the resolution items
                // are rebuilt next, and SetResolution runs only after the new items exist.
                SetTransportProtocol();
                SetQuality();
                SetBitrate();

                // Read before Items.Clear below, which drops the selection.
                string oldValue = isLoad ? null : cbVideoResolution.SelectedItem.ToString();
                // Without MPEG-4 support, the list comes from availibleResolutions when present,
                // or else from fixed per-model lists. With MPEG-4 support it comes only from
                // availibleResolutions, and the combo stays empty when that is null.
                if (!options.ResolutionParam.IsMPEG4Support)
                {
                    cbVideoResolution.Items.Clear();
                    if (rbH264.Checked)
                    {
                        // Only this H.264 path checks ContainsKey. The other paths index
                        // availibleResolutions directly and throw KeyNotFoundException when their
                        // key is missing.
                        if (availibleResolutions != null && availibleResolutions.ContainsKey("h264.1"))
                        {
                            resolutions = availibleResolutions["h264.1"].Split(',');
                            foreach (string item in resolutions)
                                cbVideoResolution.Items.Add(item);
                        }
                        else
                        {
                            // Only BD4070, BD75-5 and BD2070 models of six or more characters get
                            // a fallback list here; any other model leaves the combo empty.
                            if (camera.CamModel.Length >= 6)
                            {
                                if (camera.CamModel.Contains("BD4070"))
                                {
                                    // GetResolutionByName picks the size that matches the TV
                                    // system in options.
                                    cbVideoResolution.Items.Add(VideoResolution.GetResolutionByName("720p", options.TVSystem).Representation);
                                    cbVideoResolution.Items.Add(VideoResolution.GetResolutionByName("1080p", options.TVSystem).Representation);
                                    // A never-set H.264 resolution selects the first item, the
                                    // "720p" size.
                                    if (options.ResolutionRepresentation_H264 == VideoResolution.UndefinedRepresentation)
                                        cbVideoResolution.SelectedIndex =0;
                                }
                                else
                                    if (camera.CamModel.Contains("BD75-5"))
                                {
                                    cbVideoResolution.Items.Add(VideoResolution.GetResolutionByName("d1", options.TVSystem).Representation);
                                    cbVideoResolution.SelectedIndex = 0;
                                }
                                else
                                    if (camera.CamModel.Contains("BD2070"))
                                {
                                    cbVideoResolution.Items.Add(VideoResolution.GetResolutionByName("720p", options.TVSystem).Representation);
                                    cbVideoResolution.Items.Add(VideoResolution.GetResolutionByName("1080p", options.TVSystem).Representation);
                                    if (options.ResolutionRepresentation_H264 == VideoResolution.UndefinedRepresentation)
                                        cbVideoResolution.SelectedIndex = 0;
                                }
                            }
                        }
                    }
                    else
                    {
                        // This path serves every format except H.264 and reads the "mjpeg" list.
                        if (availibleResolutions != null)
                        {
                            resolutions = availibleResolutions["mjpeg"].Split(',');
                            foreach (string item in resolutions)
                            {
                                cbVideoResolution.Items.Add(item);
                            }
                        }
                        else if (camera.CamModel.Contains("BD4070"))
                        {
                            cbVideoResolution.Items.Add(VideoResolution.GetResolutionByName("cif", options.TVSystem).Representation);
                            cbVideoResolution.Items.Add(VideoResolution.GetResolutionByName("d1", options.TVSystem).Representation);
                            cbVideoResolution.Items.Add(VideoResolution.GetResolutionByName("720p", options.TVSystem).Representation);
                            cbVideoResolution.Items.Add(VideoResolution.GetResolutionByName("1080p", options.TVSystem).Representation);
                            if (options.ResolutionRepresentation_MJPEG == VideoResolution.UndefinedRepresentation)
                            {
                                      // Index 2 is the third item added, the "720p" size.
                                      cbVideoResolution.SelectedIndex =2;
                            }

                        }
                        else if (camera.CamModel.Contains("BD75-5"))
                        {                            
                            // BD75-5 gets no selection here; SetResolution picks the nearest size
                            // afterwards.
                            cbVideoResolution.Items.Add(VideoResolution.GetResolutionByName("cif", options.TVSystem).Representation);
                            cbVideoResolution.Items.Add(VideoResolution.GetResolutionByName("d1", options.TVSystem).Representation);
                        }
                        else if (camera.CamModel.Contains("BD2070"))
                        {
                            cbVideoResolution.Items.Add(VideoResolution.GetResolutionByName("cif", options.TVSystem).Representation);
                            cbVideoResolution.Items.Add(VideoResolution.GetResolutionByName("d1", options.TVSystem).Representation);
                            cbVideoResolution.Items.Add(VideoResolution.GetResolutionByName("720p", options.TVSystem).Representation);
                            cbVideoResolution.Items.Add(VideoResolution.GetResolutionByName("1080p", options.TVSystem).Representation);

                            if (options.ResolutionRepresentation_H264 == VideoResolution.UndefinedRepresentation)
                                cbVideoResolution.SelectedIndex = 0;
                        }
                    }
                }
                else
                {
                    cbVideoResolution.Items.Clear();
                    if (rbMPEG4.Checked)
                    {
                        if (availibleResolutions != null)
                        {
                            resolutions = availibleResolutions["mpeg4"].Split(',');
                            foreach (string item in resolutions)
                                cbVideoResolution.Items.Add(item);
                        }
                    }
                    if (rbH264.Checked)
                    {
                        if (availibleResolutions != null)
                        {
                            resolutions = availibleResolutions["h264.1"].Split(',');
                            foreach (string item in resolutions)
                                cbVideoResolution.Items.Add(item);
                        }
                    }
                    if (rbMJpeg.Checked)
                    {
                        if (availibleResolutions != null)
                        {
                            resolutions = availibleResolutions["mjpeg"].Split(',');
                            foreach (string item in resolutions)
                                cbVideoResolution.Items.Add(item);
                        }
                    }
                }
                // oldValue is null while loading, and SetResolution then uses the stored size
                // instead of searching.
                SetResolution(oldValue);

                // MJPEG is set by quality and the other formats by bitrate, so only the matching
                // combo is shown.
                if (rbMJpeg.Checked)
                {
                    cbQuality.Visible = lbQuality.Visible = true;
                    cbBitrate.Visible = lbBitrate.Visible = false;
                }
                else
                {
                    cbBitrate.Visible = lbBitrate.Visible = true;
                    cbQuality.Visible = lbQuality.Visible = false;
                }
            }
            // Runs for the unchecked button as well. Portrait rotation is not offered for MJPEG.
            cbResolutionRotation.Enabled = !rbMJpeg.Checked;
        }

        /// <summary>
        /// In this dialog HTTP is paired only with MJPEG. Choosing it while H.264 or MPEG-4 is
        /// checked switches the format, which also refreshes resolution, bitrate and frame rates.
        /// It is wired to rbRtspUdp.CheckedChanged and to rbHttp.Click, so checking rbHttp from
        /// code does not run it.
        /// </summary>
        private void rbTransportProtocol_CheckedChanged(object sender, EventArgs e)
        {
            // Runs when rbRtspUdp is checked or cleared as well as on rbHttp clicks; only the
            // state of rbHttp decides whether anything happens.
            if (rbHttp.Checked)
                if (rbH264.Checked || rbMPEG4.Checked)
                {
                    // Checking MJPEG raises rbVideoFormat_CheckedChanged for the button losing its
                    // check and for MJPEG, which rebuilds the MJPEG resolution, bitrate and
                    // frame-rate lists.
                    rbMJpeg.Checked = true;
                }
        }
        #region set int the object
        /// <summary>
        /// Writes the selected size into options and refreshes the frame rates after any selection
        /// made outside Load.
        /// </summary>
        private void cbVideoResolution_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }
            // SelectedItem is the item text, which becomes the current ResolutionRepresentation.
            options.ResolutionRepresentation = (string)cbVideoResolution.SelectedItem;
            // "quadvga" is shared across formats: choosing it sets it for every enabled format.
            if (VideoResolution.GetNameByResolution(options.Resolution) == "quadvga")
            {
                // Enabled, not Checked, decides which formats receive the shared size.
                if (rbH264.Enabled)
                    options.ResolutionRepresentation_H264 = options.ResolutionRepresentation;
                if (rbMPEG4.Enabled)
                    options.ResolutionRepresentation_MPEG4 = options.ResolutionRepresentation;
                if (rbMJpeg.Enabled)
                    options.ResolutionRepresentation_MJPEG = options.ResolutionRepresentation;
            }
            else
            {
                if (rbH264.Checked)
                    options.ResolutionRepresentation_H264 = options.ResolutionRepresentation;
                else if (rbMPEG4.Checked)
                    options.ResolutionRepresentation_MPEG4 = options.ResolutionRepresentation;
                else if (rbMJpeg.Checked)
                    options.ResolutionRepresentation_MJPEG = options.ResolutionRepresentation;

                // Choosing any other size also replaces "quadvga" in every enabled format that
                // still holds it.
                var qvgaRepresentation = VideoResolution.GetResolutionByName("quadvga", options.TVSystem).Representation;
                if (rbH264.Enabled && options.ResolutionRepresentation_H264 == qvgaRepresentation)
                    options.ResolutionRepresentation_H264 = options.ResolutionRepresentation;
                if (rbMPEG4.Enabled && options.ResolutionRepresentation_MPEG4 == qvgaRepresentation)
                    options.ResolutionRepresentation_MPEG4 = options.ResolutionRepresentation;
                if (rbMJpeg.Enabled && options.ResolutionRepresentation_MJPEG == qvgaRepresentation)
                    options.ResolutionRepresentation_MJPEG = options.ResolutionRepresentation;
            }
            FillFPS();
        }

        /// <summary>
        /// Raised both by the user and by SetBitrate selecting an item.
        /// </summary>
        private void cbBitrate_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }
            // Items are decimal text, so Convert.ToUInt32 parses them. The value goes to the
            // checked format only.
            uint value = Convert.ToUInt32(cbBitrate.SelectedItem);
            if (rbH264.Checked)
                options.Bitrate_H264 = value;
            else if (rbMPEG4.Checked)
                options.Bitrate_MPEG4 = value;
            else
                options.Bitrate_MJPEG = value;

        }

        /// <summary>
        /// SetQuality selects by CompressionLevel, and this stores the index back; other formats
        /// are ignored.
        /// </summary>
        private void cbQuality_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }
            if (rbMJpeg.Checked)
                options.CompressionLevel = (uint)cbQuality.SelectedIndex;

        }
        #endregion

        /// <summary>
        /// Enables only the slider of the chosen mode. It is wired to CheckedChanged of rbExposAuto
        /// and to Click of the others, so checking Auto from code also runs it.
        /// </summary>
        private void rbExposuse_CheckedChanged(object sender, EventArgs e)
        {
            if (rbExposAuto.Checked)
            {
                trackExposMinShutSpeed.Enabled = options.MinShutterSpeed >= trackExposMinShutSpeed.Minimum;
                trackExposManual.Enabled = trackExposFixShutter.Enabled = false;
            }
            else if (rbExposManual.Checked)
            {
                trackExposManual.Enabled = true;
                trackExposMinShutSpeed.Enabled = trackExposFixShutter.Enabled = false;
            }
            else if (rbExposFixShut.Checked)
            {
                trackExposFixShutter.Enabled = true;
                trackExposMinShutSpeed.Enabled = trackExposManual.Enabled = false;
            }
            else
            {
                // Flickerless and iris have no slider of their own, so all three sliders are
                // disabled.
                trackExposMinShutSpeed.Enabled = trackExposManual.Enabled = trackExposFixShutter.Enabled = false;
            }
        }

        /// <summary>
        /// Runs on a click of any white-balance radio button. The model list names the cameras
        /// whose red and blue gain sliders follow the manual choice.
        /// </summary>
        private void rbWhiteBalans_Click(object sender, EventArgs e)
        {
            // The red or combined slider follows the manual choice on every model; the blue slider
            // and captions follow it only on the listed models.
            trackWhiteBalManual.Enabled = rbWhiteBalManual.Checked;
            int firmwareDate = options.GetFirmwareDate();
            // This list also names BD65-5, BD75-5, BD65-1 and BD75-1, and uses the firmware date
            // rather than FwVersion text for 201012.
            if (camera.CamModel.Contains("BD2070") || camera.CamModel.Contains("BD65-5") || camera.CamModel.Contains("BD75-5") || firmwareDate >= 201012 || options.FwVersion.Contains("201007") || camera.CamModel == "BD3370" || camera.CamModel == "BD3570" || camera.CamModel == "BD4570" || camera.CamModel == "BD133" || camera.CamModel.Contains("BD65-1") || camera.CamModel.Contains("BD75-1") || camera.CamModel == "BD3570RC")
            {
                trackBlueGain.Enabled = rbWhiteBalManual.Checked;
                lbWbBlue.Enabled = rbWhiteBalManual.Checked;
                lbWbRed.Enabled = rbWhiteBalManual.Checked;
            }
            // On BD3070 the combined caption is enabled on every click, whichever mode was chosen.
            if (camera.CamModel.Contains("BD3070"))
                lbWbManual.Enabled = true;
            if (rbWhiteBalManual.Checked)
            {
                if (camera.CamModel.Contains("BD3070"))
                    lblWhiteBalManual.Text = autoShutMinSpeedMappingTable.GetRepresentation(trackWhiteBalManual.Value);
                // BD2070 shows the raw slider value, BD3070 the table label, and other models keep
                // the label as it was.
                if (camera.CamModel.Contains("BD2070"))
                    lblWhiteBalManual.Text = trackWhiteBalManual.Value.ToString();
            }
        }
        #region Change Value Event
        private void trackExposMinShutSpeed_ValueChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }
            // Debug.Write is compiled only into DEBUG builds.
            System.Diagnostics.Debug.Write(minShutterSpeedMappingTable.GetRepresentation(((TrackBar)sender).Value));
            lblExposMinShutSpeed.Text = minShutterSpeedMappingTable.GetRepresentation(((TrackBar)sender).Value);
        }

        private void trackExposManual_ValueChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }
            lblExposManual.Text = manualMappingTable.GetRepresentation(((TrackBar)sender).Value);

        }

        private void trackExposFixShutter_ValueChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }
            lblExposFixShutter.Text = fixedShutterMappingTable.GetRepresentation(((TrackBar)sender).Value);
        }

        private void trackWhiteBalManual_ValueChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }
            // BD3070 shows the table label, and other models show the raw gain.
            if (camera.CamModel.Contains("BD3070"))
                lblWhiteBalManual.Text = autoShutMinSpeedMappingTable.GetRepresentation(((TrackBar)sender).Value);
            else
                lblWhiteBalManual.Text = ((TrackBar)sender).Value.ToString();

        }

        private void trackBlueGain_ValueChanged(object sender, EventArgs e)
        {
            if (initMode)
            {
                return;
            }
            // Blue gain is always shown as the raw slider value.
            lbBGainVal.Text=((TrackBar)sender).Value.ToString();
        }
        #endregion

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Container for designer components; Dispose disposes it only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Releases the container's components when disposing, then lets Form release the controls.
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
        /// Builds two tab pages: format, transport, resolution, bitrate, quality, frame rate,
        /// display, crop, portrait and audio on the first; exposure, white balance, rotation, WDR,
        /// noise reduction, IR and BLC on the second. Only the format, transport, exposure and
        /// white-balance buttons, the sliders, and the resolution, bitrate and quality combos get
        /// handlers; the other combos are read only in btOk_Click.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VideoSetForm));
            this.btDefaultVideoSettings = new System.Windows.Forms.Button();
            this.btOk = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.tcVideoSettings = new System.Windows.Forms.TabControl();
            this.tpBaseVideo = new System.Windows.Forms.TabPage();
            this.audioSettings = new AudioSettings();
            this.label12 = new System.Windows.Forms.Label();
            this.cbResolutionRotation = new System.Windows.Forms.ComboBox();
            this.gbScaleSettings = new System.Windows.Forms.GroupBox();
            this.rbField = new System.Windows.Forms.RadioButton();
            this.rbCrop = new System.Windows.Forms.RadioButton();
            this.gbVideoStreamSettings = new System.Windows.Forms.GroupBox();
            this.rbVideoNotDisplay = new System.Windows.Forms.RadioButton();
            this.rbVideoAlwaysDisplay = new System.Windows.Forms.RadioButton();
            this.cbFrameRate = new System.Windows.Forms.ComboBox();
            this.lbFrameRate = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.rbRtspTcp = new System.Windows.Forms.RadioButton();
            this.rbRtspUdp = new System.Windows.Forms.RadioButton();
            this.rbHttp = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.rbH264 = new System.Windows.Forms.RadioButton();
            this.rbMJpeg = new System.Windows.Forms.RadioButton();
            this.rbMPEG4 = new System.Windows.Forms.RadioButton();
            this.cbBitrate = new System.Windows.Forms.ComboBox();
            this.lbBitrate = new System.Windows.Forms.Label();
            this.cbQuality = new System.Windows.Forms.ComboBox();
            this.lbQuality = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cbVideoResolution = new System.Windows.Forms.ComboBox();
            this.lbVideoResolution = new System.Windows.Forms.Label();
            this.tpAdvanced = new System.Windows.Forms.TabPage();
            this.checkBoxBLC = new System.Windows.Forms.CheckBox();
            this.label11 = new System.Windows.Forms.Label();
            this.cbFunction3DNR = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.cbFunctionWDR = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.cbFunctionIR = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.lbWbRed = new System.Windows.Forms.Label();
            this.lbBGainVal = new System.Windows.Forms.Label();
            this.trackBlueGain = new System.Windows.Forms.TrackBar();
            this.lbWbBlue = new System.Windows.Forms.Label();
            this.lbWbManual = new System.Windows.Forms.Label();
            this.rbWhiteBalATW = new System.Windows.Forms.RadioButton();
            this.lblWhiteBalManual = new System.Windows.Forms.Label();
            this.trackWhiteBalManual = new System.Windows.Forms.TrackBar();
            this.rbWhiteBalManual = new System.Windows.Forms.RadioButton();
            this.rbWhiteBalOutdoor = new System.Windows.Forms.RadioButton();
            this.rbWhiteBalIndoor = new System.Windows.Forms.RadioButton();
            this.rbWhiteBalAuto = new System.Windows.Forms.RadioButton();
            this.panel4 = new System.Windows.Forms.Panel();
            this.lblExposFixShutter = new System.Windows.Forms.Label();
            this.lblExposManual = new System.Windows.Forms.Label();
            this.lblExposMinShutSpeed = new System.Windows.Forms.Label();
            this.trackExposMinShutSpeed = new System.Windows.Forms.TrackBar();
            this.trackExposFixShutter = new System.Windows.Forms.TrackBar();
            this.trackExposManual = new System.Windows.Forms.TrackBar();
            this.label4 = new System.Windows.Forms.Label();
            this.rbExposFixShut = new System.Windows.Forms.RadioButton();
            this.rbExposManual = new System.Windows.Forms.RadioButton();
            this.rbExposIris = new System.Windows.Forms.RadioButton();
            this.rbExposFlickerless = new System.Windows.Forms.RadioButton();
            this.rbExposAuto = new System.Windows.Forms.RadioButton();
            this.label8 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.cbImageRotate = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.audioSettings1 = new AudioSettings();
            this.tcVideoSettings.SuspendLayout();
            this.tpBaseVideo.SuspendLayout();
            this.gbScaleSettings.SuspendLayout();
            this.gbVideoStreamSettings.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tpAdvanced.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBlueGain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackWhiteBalManual)).BeginInit();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackExposMinShutSpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackExposFixShutter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackExposManual)).BeginInit();
            this.SuspendLayout();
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
            // 
            // tcVideoSettings
            // 
            resources.ApplyResources(this.tcVideoSettings, "tcVideoSettings");
            this.tcVideoSettings.Controls.Add(this.tpBaseVideo);
            this.tcVideoSettings.Controls.Add(this.tpAdvanced);
            this.tcVideoSettings.Name = "tcVideoSettings";
            this.tcVideoSettings.SelectedIndex = 0;
            // 
            // tpBaseVideo
            // 
            this.tpBaseVideo.BackColor = System.Drawing.SystemColors.Control;
            this.tpBaseVideo.Controls.Add(this.audioSettings);
            this.tpBaseVideo.Controls.Add(this.label12);
            this.tpBaseVideo.Controls.Add(this.cbResolutionRotation);
            this.tpBaseVideo.Controls.Add(this.gbScaleSettings);
            this.tpBaseVideo.Controls.Add(this.gbVideoStreamSettings);
            this.tpBaseVideo.Controls.Add(this.cbFrameRate);
            this.tpBaseVideo.Controls.Add(this.lbFrameRate);
            this.tpBaseVideo.Controls.Add(this.panel1);
            this.tpBaseVideo.Controls.Add(this.label3);
            this.tpBaseVideo.Controls.Add(this.panel2);
            this.tpBaseVideo.Controls.Add(this.cbBitrate);
            this.tpBaseVideo.Controls.Add(this.lbBitrate);
            this.tpBaseVideo.Controls.Add(this.cbQuality);
            this.tpBaseVideo.Controls.Add(this.lbQuality);
            this.tpBaseVideo.Controls.Add(this.label1);
            this.tpBaseVideo.Controls.Add(this.cbVideoResolution);
            this.tpBaseVideo.Controls.Add(this.btDefaultVideoSettings);
            this.tpBaseVideo.Controls.Add(this.lbVideoResolution);
            resources.ApplyResources(this.tpBaseVideo, "tpBaseVideo");
            this.tpBaseVideo.Name = "tpBaseVideo";
            // 
            // audioSettings
            // 
            resources.ApplyResources(this.audioSettings, "audioSettings");
            this.audioSettings.Name = "audioSettings";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // cbResolutionRotation
            // 
            this.cbResolutionRotation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbResolutionRotation.FormattingEnabled = true;
            resources.ApplyResources(this.cbResolutionRotation, "cbResolutionRotation");
            this.cbResolutionRotation.Name = "cbResolutionRotation";
            // 
            // gbScaleSettings
            // 
            this.gbScaleSettings.Controls.Add(this.rbField);
            this.gbScaleSettings.Controls.Add(this.rbCrop);
            resources.ApplyResources(this.gbScaleSettings, "gbScaleSettings");
            this.gbScaleSettings.Name = "gbScaleSettings";
            this.gbScaleSettings.TabStop = false;
            // 
            // rbField
            // 
            resources.ApplyResources(this.rbField, "rbField");
            this.rbField.Name = "rbField";
            this.rbField.TabStop = true;
            this.rbField.UseVisualStyleBackColor = true;
            // 
            // rbCrop
            // 
            resources.ApplyResources(this.rbCrop, "rbCrop");
            this.rbCrop.Name = "rbCrop";
            this.rbCrop.TabStop = true;
            this.rbCrop.UseVisualStyleBackColor = true;
            // 
            // gbVideoStreamSettings
            // 
            this.gbVideoStreamSettings.Controls.Add(this.rbVideoNotDisplay);
            this.gbVideoStreamSettings.Controls.Add(this.rbVideoAlwaysDisplay);
            resources.ApplyResources(this.gbVideoStreamSettings, "gbVideoStreamSettings");
            this.gbVideoStreamSettings.Name = "gbVideoStreamSettings";
            this.gbVideoStreamSettings.TabStop = false;
            // 
            // rbVideoNotDisplay
            // 
            resources.ApplyResources(this.rbVideoNotDisplay, "rbVideoNotDisplay");
            this.rbVideoNotDisplay.Name = "rbVideoNotDisplay";
            this.rbVideoNotDisplay.TabStop = true;
            this.rbVideoNotDisplay.UseVisualStyleBackColor = true;
            // 
            // rbVideoAlwaysDisplay
            // 
            resources.ApplyResources(this.rbVideoAlwaysDisplay, "rbVideoAlwaysDisplay");
            this.rbVideoAlwaysDisplay.Name = "rbVideoAlwaysDisplay";
            this.rbVideoAlwaysDisplay.TabStop = true;
            this.rbVideoAlwaysDisplay.UseVisualStyleBackColor = true;
            // 
            // cbFrameRate
            // 
            resources.ApplyResources(this.cbFrameRate, "cbFrameRate");
            this.cbFrameRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFrameRate.FormattingEnabled = true;
            this.cbFrameRate.Name = "cbFrameRate";
            // 
            // lbFrameRate
            // 
            resources.ApplyResources(this.lbFrameRate, "lbFrameRate");
            this.lbFrameRate.Name = "lbFrameRate";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.rbRtspTcp);
            this.panel1.Controls.Add(this.rbRtspUdp);
            this.panel1.Controls.Add(this.rbHttp);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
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
            this.rbRtspUdp.CheckedChanged += new System.EventHandler(this.rbTransportProtocol_CheckedChanged);
            // 
            // rbHttp
            // 
            resources.ApplyResources(this.rbHttp, "rbHttp");
            this.rbHttp.Name = "rbHttp";
            this.rbHttp.TabStop = true;
            this.rbHttp.UseVisualStyleBackColor = true;
            this.rbHttp.Click += new System.EventHandler(this.rbTransportProtocol_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.audioSettings1);
            this.panel2.Controls.Add(this.rbH264);
            this.panel2.Controls.Add(this.rbMJpeg);
            this.panel2.Controls.Add(this.rbMPEG4);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // rbH264
            // 
            resources.ApplyResources(this.rbH264, "rbH264");
            this.rbH264.Name = "rbH264";
            this.rbH264.TabStop = true;
            this.rbH264.UseVisualStyleBackColor = true;
            this.rbH264.CheckedChanged += new System.EventHandler(this.rbVideoFormat_CheckedChanged);
            // 
            // rbMJpeg
            // 
            resources.ApplyResources(this.rbMJpeg, "rbMJpeg");
            this.rbMJpeg.Name = "rbMJpeg";
            this.rbMJpeg.TabStop = true;
            this.rbMJpeg.UseVisualStyleBackColor = true;
            this.rbMJpeg.CheckedChanged += new System.EventHandler(this.rbVideoFormat_CheckedChanged);
            // 
            // rbMPEG4
            // 
            resources.ApplyResources(this.rbMPEG4, "rbMPEG4");
            this.rbMPEG4.Name = "rbMPEG4";
            this.rbMPEG4.TabStop = true;
            this.rbMPEG4.UseVisualStyleBackColor = true;
            this.rbMPEG4.CheckedChanged += new System.EventHandler(this.rbVideoFormat_CheckedChanged);
            // 
            // cbBitrate
            // 
            resources.ApplyResources(this.cbBitrate, "cbBitrate");
            this.cbBitrate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBitrate.FormattingEnabled = true;
            this.cbBitrate.Items.AddRange(new object[] {
            resources.GetString("cbBitrate.Items"),
            resources.GetString("cbBitrate.Items1"),
            resources.GetString("cbBitrate.Items2"),
            resources.GetString("cbBitrate.Items3")});
            this.cbBitrate.Name = "cbBitrate";
            this.cbBitrate.SelectedIndexChanged += new System.EventHandler(this.cbBitrate_SelectedIndexChanged);
            // 
            // lbBitrate
            // 
            resources.ApplyResources(this.lbBitrate, "lbBitrate");
            this.lbBitrate.Name = "lbBitrate";
            // 
            // cbQuality
            // 
            resources.ApplyResources(this.cbQuality, "cbQuality");
            this.cbQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbQuality.FormattingEnabled = true;
            this.cbQuality.Items.AddRange(new object[] {
            resources.GetString("cbQuality.Items"),
            resources.GetString("cbQuality.Items1"),
            resources.GetString("cbQuality.Items2")});
            this.cbQuality.Name = "cbQuality";
            this.cbQuality.SelectedIndexChanged += new System.EventHandler(this.cbQuality_SelectedIndexChanged);
            // 
            // lbQuality
            // 
            resources.ApplyResources(this.lbQuality, "lbQuality");
            this.lbQuality.Name = "lbQuality";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cbVideoResolution
            // 
            resources.ApplyResources(this.cbVideoResolution, "cbVideoResolution");
            this.cbVideoResolution.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbVideoResolution.FormattingEnabled = true;
            this.cbVideoResolution.Name = "cbVideoResolution";
            this.cbVideoResolution.SelectedIndexChanged += new System.EventHandler(this.cbVideoResolution_SelectedIndexChanged);
            // 
            // lbVideoResolution
            // 
            resources.ApplyResources(this.lbVideoResolution, "lbVideoResolution");
            this.lbVideoResolution.Name = "lbVideoResolution";
            // 
            // tpAdvanced
            // 
            this.tpAdvanced.BackColor = System.Drawing.SystemColors.Control;
            this.tpAdvanced.Controls.Add(this.checkBoxBLC);
            this.tpAdvanced.Controls.Add(this.label11);
            this.tpAdvanced.Controls.Add(this.cbFunction3DNR);
            this.tpAdvanced.Controls.Add(this.label10);
            this.tpAdvanced.Controls.Add(this.cbFunctionWDR);
            this.tpAdvanced.Controls.Add(this.label9);
            this.tpAdvanced.Controls.Add(this.cbFunctionIR);
            this.tpAdvanced.Controls.Add(this.label7);
            this.tpAdvanced.Controls.Add(this.panel3);
            this.tpAdvanced.Controls.Add(this.panel4);
            this.tpAdvanced.Controls.Add(this.label8);
            this.tpAdvanced.Controls.Add(this.label6);
            this.tpAdvanced.Controls.Add(this.cbImageRotate);
            this.tpAdvanced.Controls.Add(this.label5);
            resources.ApplyResources(this.tpAdvanced, "tpAdvanced");
            this.tpAdvanced.Name = "tpAdvanced";
            // 
            // checkBoxBLC
            // 
            resources.ApplyResources(this.checkBoxBLC, "checkBoxBLC");
            this.checkBoxBLC.Name = "checkBoxBLC";
            this.checkBoxBLC.UseVisualStyleBackColor = true;
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // cbFunction3DNR
            // 
            this.cbFunction3DNR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFunction3DNR.FormattingEnabled = true;
            this.cbFunction3DNR.Items.AddRange(new object[] {
            resources.GetString("cbFunction3DNR.Items"),
            resources.GetString("cbFunction3DNR.Items1"),
            resources.GetString("cbFunction3DNR.Items2")});
            resources.ApplyResources(this.cbFunction3DNR, "cbFunction3DNR");
            this.cbFunction3DNR.Name = "cbFunction3DNR";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // cbFunctionWDR
            // 
            this.cbFunctionWDR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFunctionWDR.FormattingEnabled = true;
            this.cbFunctionWDR.Items.AddRange(new object[] {
            resources.GetString("cbFunctionWDR.Items"),
            resources.GetString("cbFunctionWDR.Items1"),
            resources.GetString("cbFunctionWDR.Items2"),
            resources.GetString("cbFunctionWDR.Items3"),
            resources.GetString("cbFunctionWDR.Items4")});
            resources.ApplyResources(this.cbFunctionWDR, "cbFunctionWDR");
            this.cbFunctionWDR.Name = "cbFunctionWDR";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // cbFunctionIR
            // 
            this.cbFunctionIR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFunctionIR.FormattingEnabled = true;
            this.cbFunctionIR.Items.AddRange(new object[] {
            resources.GetString("cbFunctionIR.Items"),
            resources.GetString("cbFunctionIR.Items1"),
            resources.GetString("cbFunctionIR.Items2"),
            resources.GetString("cbFunctionIR.Items3"),
            resources.GetString("cbFunctionIR.Items4"),
            resources.GetString("cbFunctionIR.Items5")});
            resources.ApplyResources(this.cbFunctionIR, "cbFunctionIR");
            this.cbFunctionIR.Name = "cbFunctionIR";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.lbWbRed);
            this.panel3.Controls.Add(this.lbBGainVal);
            this.panel3.Controls.Add(this.trackBlueGain);
            this.panel3.Controls.Add(this.lbWbBlue);
            this.panel3.Controls.Add(this.lbWbManual);
            this.panel3.Controls.Add(this.rbWhiteBalATW);
            this.panel3.Controls.Add(this.lblWhiteBalManual);
            this.panel3.Controls.Add(this.trackWhiteBalManual);
            this.panel3.Controls.Add(this.rbWhiteBalManual);
            this.panel3.Controls.Add(this.rbWhiteBalOutdoor);
            this.panel3.Controls.Add(this.rbWhiteBalIndoor);
            this.panel3.Controls.Add(this.rbWhiteBalAuto);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // lbWbRed
            // 
            resources.ApplyResources(this.lbWbRed, "lbWbRed");
            this.lbWbRed.Name = "lbWbRed";
            // 
            // lbBGainVal
            // 
            resources.ApplyResources(this.lbBGainVal, "lbBGainVal");
            this.lbBGainVal.Name = "lbBGainVal";
            // 
            // trackBlueGain
            // 
            resources.ApplyResources(this.trackBlueGain, "trackBlueGain");
            this.trackBlueGain.Name = "trackBlueGain";
            this.trackBlueGain.TabStop = false;
            this.trackBlueGain.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackBlueGain.ValueChanged += new System.EventHandler(this.trackBlueGain_ValueChanged);
            // 
            // lbWbBlue
            // 
            resources.ApplyResources(this.lbWbBlue, "lbWbBlue");
            this.lbWbBlue.Name = "lbWbBlue";
            // 
            // lbWbManual
            // 
            resources.ApplyResources(this.lbWbManual, "lbWbManual");
            this.lbWbManual.Name = "lbWbManual";
            // 
            // rbWhiteBalATW
            // 
            resources.ApplyResources(this.rbWhiteBalATW, "rbWhiteBalATW");
            this.rbWhiteBalATW.Name = "rbWhiteBalATW";
            this.rbWhiteBalATW.TabStop = true;
            this.rbWhiteBalATW.UseVisualStyleBackColor = true;
            this.rbWhiteBalATW.Click += new System.EventHandler(this.rbWhiteBalans_Click);
            // 
            // lblWhiteBalManual
            // 
            resources.ApplyResources(this.lblWhiteBalManual, "lblWhiteBalManual");
            this.lblWhiteBalManual.Name = "lblWhiteBalManual";
            // 
            // trackWhiteBalManual
            // 
            resources.ApplyResources(this.trackWhiteBalManual, "trackWhiteBalManual");
            this.trackWhiteBalManual.BackColor = System.Drawing.SystemColors.Control;
            this.trackWhiteBalManual.Maximum = 11;
            this.trackWhiteBalManual.Minimum = 1;
            this.trackWhiteBalManual.Name = "trackWhiteBalManual";
            this.trackWhiteBalManual.TabStop = false;
            this.trackWhiteBalManual.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackWhiteBalManual.Value = 1;
            this.trackWhiteBalManual.ValueChanged += new System.EventHandler(this.trackWhiteBalManual_ValueChanged);
            // 
            // rbWhiteBalManual
            // 
            resources.ApplyResources(this.rbWhiteBalManual, "rbWhiteBalManual");
            this.rbWhiteBalManual.Name = "rbWhiteBalManual";
            this.rbWhiteBalManual.TabStop = true;
            this.rbWhiteBalManual.UseVisualStyleBackColor = true;
            this.rbWhiteBalManual.Click += new System.EventHandler(this.rbWhiteBalans_Click);
            // 
            // rbWhiteBalOutdoor
            // 
            resources.ApplyResources(this.rbWhiteBalOutdoor, "rbWhiteBalOutdoor");
            this.rbWhiteBalOutdoor.Name = "rbWhiteBalOutdoor";
            this.rbWhiteBalOutdoor.TabStop = true;
            this.rbWhiteBalOutdoor.UseVisualStyleBackColor = true;
            this.rbWhiteBalOutdoor.Click += new System.EventHandler(this.rbWhiteBalans_Click);
            // 
            // rbWhiteBalIndoor
            // 
            resources.ApplyResources(this.rbWhiteBalIndoor, "rbWhiteBalIndoor");
            this.rbWhiteBalIndoor.Name = "rbWhiteBalIndoor";
            this.rbWhiteBalIndoor.TabStop = true;
            this.rbWhiteBalIndoor.UseVisualStyleBackColor = true;
            this.rbWhiteBalIndoor.Click += new System.EventHandler(this.rbWhiteBalans_Click);
            // 
            // rbWhiteBalAuto
            // 
            resources.ApplyResources(this.rbWhiteBalAuto, "rbWhiteBalAuto");
            this.rbWhiteBalAuto.Name = "rbWhiteBalAuto";
            this.rbWhiteBalAuto.TabStop = true;
            this.rbWhiteBalAuto.UseVisualStyleBackColor = true;
            this.rbWhiteBalAuto.Click += new System.EventHandler(this.rbWhiteBalans_Click);
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.lblExposFixShutter);
            this.panel4.Controls.Add(this.lblExposManual);
            this.panel4.Controls.Add(this.lblExposMinShutSpeed);
            this.panel4.Controls.Add(this.trackExposMinShutSpeed);
            this.panel4.Controls.Add(this.trackExposFixShutter);
            this.panel4.Controls.Add(this.trackExposManual);
            this.panel4.Controls.Add(this.label4);
            this.panel4.Controls.Add(this.rbExposFixShut);
            this.panel4.Controls.Add(this.rbExposManual);
            this.panel4.Controls.Add(this.rbExposIris);
            this.panel4.Controls.Add(this.rbExposFlickerless);
            this.panel4.Controls.Add(this.rbExposAuto);
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            // 
            // lblExposFixShutter
            // 
            resources.ApplyResources(this.lblExposFixShutter, "lblExposFixShutter");
            this.lblExposFixShutter.Name = "lblExposFixShutter";
            // 
            // lblExposManual
            // 
            resources.ApplyResources(this.lblExposManual, "lblExposManual");
            this.lblExposManual.Name = "lblExposManual";
            // 
            // lblExposMinShutSpeed
            // 
            resources.ApplyResources(this.lblExposMinShutSpeed, "lblExposMinShutSpeed");
            this.lblExposMinShutSpeed.Name = "lblExposMinShutSpeed";
            // 
            // trackExposMinShutSpeed
            // 
            resources.ApplyResources(this.trackExposMinShutSpeed, "trackExposMinShutSpeed");
            this.trackExposMinShutSpeed.BackColor = System.Drawing.SystemColors.Control;
            this.trackExposMinShutSpeed.LargeChange = 1;
            this.trackExposMinShutSpeed.Maximum = 6;
            this.trackExposMinShutSpeed.Minimum = 1;
            this.trackExposMinShutSpeed.Name = "trackExposMinShutSpeed";
            this.trackExposMinShutSpeed.TabStop = false;
            this.trackExposMinShutSpeed.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackExposMinShutSpeed.Value = 1;
            this.trackExposMinShutSpeed.ValueChanged += new System.EventHandler(this.trackExposMinShutSpeed_ValueChanged);
            // 
            // trackExposFixShutter
            // 
            resources.ApplyResources(this.trackExposFixShutter, "trackExposFixShutter");
            this.trackExposFixShutter.BackColor = System.Drawing.SystemColors.Control;
            this.trackExposFixShutter.LargeChange = 1;
            this.trackExposFixShutter.Maximum = 16;
            this.trackExposFixShutter.Minimum = 1;
            this.trackExposFixShutter.Name = "trackExposFixShutter";
            this.trackExposFixShutter.TabStop = false;
            this.trackExposFixShutter.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackExposFixShutter.Value = 1;
            this.trackExposFixShutter.ValueChanged += new System.EventHandler(this.trackExposFixShutter_ValueChanged);
            // 
            // trackExposManual
            // 
            resources.ApplyResources(this.trackExposManual, "trackExposManual");
            this.trackExposManual.BackColor = System.Drawing.SystemColors.Control;
            this.trackExposManual.LargeChange = 1;
            this.trackExposManual.Maximum = 15;
            this.trackExposManual.Minimum = 1;
            this.trackExposManual.Name = "trackExposManual";
            this.trackExposManual.TabStop = false;
            this.trackExposManual.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackExposManual.Value = 1;
            this.trackExposManual.ValueChanged += new System.EventHandler(this.trackExposManual_ValueChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // rbExposFixShut
            // 
            resources.ApplyResources(this.rbExposFixShut, "rbExposFixShut");
            this.rbExposFixShut.Name = "rbExposFixShut";
            this.rbExposFixShut.TabStop = true;
            this.rbExposFixShut.UseVisualStyleBackColor = true;
            this.rbExposFixShut.Click += new System.EventHandler(this.rbExposuse_CheckedChanged);
            // 
            // rbExposManual
            // 
            resources.ApplyResources(this.rbExposManual, "rbExposManual");
            this.rbExposManual.Name = "rbExposManual";
            this.rbExposManual.TabStop = true;
            this.rbExposManual.UseVisualStyleBackColor = true;
            this.rbExposManual.Click += new System.EventHandler(this.rbExposuse_CheckedChanged);
            // 
            // rbExposIris
            // 
            resources.ApplyResources(this.rbExposIris, "rbExposIris");
            this.rbExposIris.Name = "rbExposIris";
            this.rbExposIris.TabStop = true;
            this.rbExposIris.UseVisualStyleBackColor = true;
            this.rbExposIris.Click += new System.EventHandler(this.rbExposuse_CheckedChanged);
            // 
            // rbExposFlickerless
            // 
            resources.ApplyResources(this.rbExposFlickerless, "rbExposFlickerless");
            this.rbExposFlickerless.Name = "rbExposFlickerless";
            this.rbExposFlickerless.TabStop = true;
            this.rbExposFlickerless.UseVisualStyleBackColor = true;
            this.rbExposFlickerless.Click += new System.EventHandler(this.rbExposuse_CheckedChanged);
            // 
            // rbExposAuto
            // 
            resources.ApplyResources(this.rbExposAuto, "rbExposAuto");
            this.rbExposAuto.Name = "rbExposAuto";
            this.rbExposAuto.TabStop = true;
            this.rbExposAuto.UseVisualStyleBackColor = true;
            this.rbExposAuto.CheckedChanged += new System.EventHandler(this.rbExposuse_CheckedChanged);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // cbImageRotate
            // 
            this.cbImageRotate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbImageRotate.FormattingEnabled = true;
            this.cbImageRotate.Items.AddRange(new object[] {
            resources.GetString("cbImageRotate.Items"),
            resources.GetString("cbImageRotate.Items1"),
            resources.GetString("cbImageRotate.Items2"),
            resources.GetString("cbImageRotate.Items3")});
            resources.ApplyResources(this.cbImageRotate, "cbImageRotate");
            this.cbImageRotate.Name = "cbImageRotate";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // audioSettings1
            // 
            resources.ApplyResources(this.audioSettings1, "audioSettings1");
            this.audioSettings1.Name = "audioSettings1";
            // 
            // VideoSetForm
            // 
            this.AcceptButton = this.btOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.tcVideoSettings);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VideoSetForm";
            this.Load += new System.EventHandler(this.VideoSetForm_Load);
            this.tcVideoSettings.ResumeLayout(false);
            this.tpBaseVideo.ResumeLayout(false);
            this.tpBaseVideo.PerformLayout();
            this.gbScaleSettings.ResumeLayout(false);
            this.gbScaleSettings.PerformLayout();
            this.gbVideoStreamSettings.ResumeLayout(false);
            this.gbVideoStreamSettings.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.tpAdvanced.ResumeLayout(false);
            this.tpAdvanced.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBlueGain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackWhiteBalManual)).EndInit();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackExposMinShutSpeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackExposFixShutter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackExposManual)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Button btDefaultVideoSettings;
        /// <summary>
        /// It is the AcceptButton, so Enter also runs btOk_Click.
        /// </summary>
        private System.Windows.Forms.Button btOk;
        /// <summary>
        /// Its DialogResult is Cancel and it is the CancelButton, so Esc or a click closes the
        /// dialog without btOk_Click. Writes already made by the live handlers stay in options.
        /// </summary>
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.TabControl tcVideoSettings;
        private System.Windows.Forms.TabPage tpBaseVideo;
        private System.Windows.Forms.Label lbVideoResolution;
        /// <summary>
        /// Filled in code from availibleResolutions or per-model lists; its handler writes the
        /// choice into options.
        /// </summary>
        private System.Windows.Forms.ComboBox cbVideoResolution;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton rbMPEG4;
        private System.Windows.Forms.RadioButton rbMJpeg;
        /// <summary>
        /// Three designer items; the selected index is the MJPEG CompressionLevel.
        /// </summary>
        private System.Windows.Forms.ComboBox cbQuality;
        private System.Windows.Forms.Label lbQuality;
        private System.Windows.Forms.TabPage tpAdvanced;
        private System.Windows.Forms.RadioButton rbExposAuto;
        private System.Windows.Forms.ComboBox cbImageRotate;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.RadioButton rbExposFlickerless;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label lbBitrate;
        /// <summary>
        /// Four designer items, replaced by five fixed values on firmware whose version contains
        /// 201012 or 201007.
        /// </summary>
        private System.Windows.Forms.ComboBox cbBitrate;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.RadioButton rbH264;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Its CheckedChanged runs rbTransportProtocol_CheckedChanged; SetTransportProtocol checks
        /// it as the default RTSP transport.
        /// </summary>
        private System.Windows.Forms.RadioButton rbRtspUdp;
        /// <summary>
        /// Wired to Click only, so checking it from code runs no handler.
        /// </summary>
        private System.Windows.Forms.RadioButton rbHttp;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.RadioButton rbExposFixShut;
        private System.Windows.Forms.RadioButton rbExposManual;
        private System.Windows.Forms.RadioButton rbExposIris;
        private System.Windows.Forms.Label label4;
        /// <summary>
        /// Designer range 1..15; Load sets Maximum per model and TV system.
        /// </summary>
        private System.Windows.Forms.TrackBar trackExposManual;
        /// <summary>
        /// Designer range 1..16, kept as is on BD3070.
        /// </summary>
        private System.Windows.Forms.TrackBar trackExposFixShutter;
        /// <summary>
        /// Designer range 1..6 with LargeChange 1, so a page step moves one position.
        /// </summary>
        private System.Windows.Forms.TrackBar trackExposMinShutSpeed;
        private System.Windows.Forms.Panel panel3;
        /// <summary>
        /// Designer range 1..11; the gain branches in Load widen it to 0..255 or 0..127.
        /// </summary>
        private System.Windows.Forms.TrackBar trackWhiteBalManual;
        private System.Windows.Forms.RadioButton rbWhiteBalManual;
        private System.Windows.Forms.RadioButton rbWhiteBalOutdoor;
        private System.Windows.Forms.RadioButton rbWhiteBalIndoor;
        private System.Windows.Forms.RadioButton rbWhiteBalAuto;
        /// <summary>
        /// Six designer items; Load removes three or adds one depending on model.
        /// </summary>
        private System.Windows.Forms.ComboBox cbFunctionIR;
        private System.Windows.Forms.Label label7;
        /// <summary>
        /// Three designer items; cut to off and on when Function3DNRItemsCount is 2.
        /// </summary>
        private System.Windows.Forms.ComboBox cbFunction3DNR;
        private System.Windows.Forms.Label label10;
        /// <summary>
        /// Five designer items, for off and levels 1..4.
        /// </summary>
        private System.Windows.Forms.ComboBox cbFunctionWDR;
        private System.Windows.Forms.Label label9;
        /// <summary>
        /// No change handler; btOk_Click reads it only by index.
        /// </summary>
        private System.Windows.Forms.ComboBox cbFrameRate;
        private System.Windows.Forms.Label lbFrameRate;
        private System.Windows.Forms.Label lblExposMinShutSpeed;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label lblExposFixShutter;
        private System.Windows.Forms.Label lblExposManual;
        private System.Windows.Forms.CheckBox checkBoxBLC;
        private System.Windows.Forms.Label lblWhiteBalManual;
        private System.Windows.Forms.RadioButton rbWhiteBalATW;
        private System.Windows.Forms.RadioButton rbRtspTcp;
        /// <summary>
        /// Disabled when StreamDisplayState lacks the support bit.
        /// </summary>
        private System.Windows.Forms.GroupBox gbVideoStreamSettings;
        private System.Windows.Forms.RadioButton rbVideoNotDisplay;
        private System.Windows.Forms.RadioButton rbVideoAlwaysDisplay;
        private System.Windows.Forms.Label lbWbBlue;
        private System.Windows.Forms.Label lbWbManual;
        /// <summary>
        /// The designer sets no range on it; the gain branches in Load give it 0..255 or 0..127.
        /// </summary>
        private System.Windows.Forms.TrackBar trackBlueGain;
        private System.Windows.Forms.Label lbBGainVal;
        private System.Windows.Forms.Label lbWbRed;
        private System.Windows.Forms.RadioButton rbField;
        private System.Windows.Forms.RadioButton rbCrop;
        /// <summary>
        /// Enabled only when the camera reports ImageCropSupported.
        /// </summary>
        private System.Windows.Forms.GroupBox gbScaleSettings;
        private System.Windows.Forms.Label label12;
        /// <summary>
        /// Filled in Load from PortraitModeState names and disabled while MJPEG is checked.
        /// </summary>
        private System.Windows.Forms.ComboBox cbResolutionRotation;
        /// <summary>
        /// The audio control that Load, btOk_Click and the defaults button work through.
        /// </summary>
        private AudioSettings audioSettings;
        private AudioSettings audioSettings1;

        #endregion
    }
}
