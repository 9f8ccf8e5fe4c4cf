/*
 * Shows and edits one camera's video, exposure, white balance, image and transport settings,
 * reading them from a BDSeriesVideoOptions object and the camera's special parameters and writing
 * them back when OK is pressed. The Load handler fills the controls: it builds four lookup tables
 * that tie slider positions to stored values and shown text, with rows that depend on the TV
 * system. It then maps option strings such as exposure and rotation onto radios, sliders and combo
 * indices, and enables or disables controls by camera model and capability flags. While this runs,
 * isInitMode keeps the rotation handler quiet. The OK handler reverses each mapping, skipping
 * several values whose controls are disabled, then hands the edited profiles to the camera and
 * flags it for reconnection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Peldatro;

using System.Linq;
using Peldatro.Camera;

namespace Peldatro.BDSeries
{
    public partial class VideoSetForm_bw20120628NSA : Form
    {
        #region Fields

        /// <summary>
        /// The camera passed to the second constructor; its model string drives the model-specific
        /// branches, and OK writes profiles, display flags and the reconnect flag back to it.
        /// </summary>
        private Camera camera;
        /// <summary>
        /// Settings that Load reads and that OK and the defaults button write; when it is null,
        /// Load leaves every control in its designer state.
        /// </summary>
        private BDSeriesVideoOptions options;
        /// <summary>
        /// True only while Load is filling the controls, so cbImageRotate_SelectedIndexChanged does
        /// not react to the value being loaded.
        /// </summary>
        bool isInitMode;

        /// <summary>
        /// Each table row added in Load links a value stored in options, a slider position from 1
        /// to the table's count, and the text shown beside the slider; the four tables serve the
        /// four exposure sliders.
        /// </summary>
        MappingTable autoIrisMinSpeedMappingTable;
        MappingTable autoShutMinSpeedMappingTable;
        MappingTable shutPriorityMappingTable;
        MappingTable fixShutMappingTable;

        Dictionary<string, string> availibleResolutions;

        string[] resolutions;
        float[] fpsValues;

        #endregion Fields

        #region Properties

        /// <summary>
        /// True when at least one enabled profile in the profile editor's edited list, not the
        /// camera's saved one, uses MJPEG; only the rotation check reads it.
        /// </summary>
        private bool isMjpegEnabled
        {
            get
            {
                return profileSettings1.NewAvailableProfiles.Any(p => p.IsEnable && p.VideoFormat == Peldatro.AudioVideoFormats.StreamFormat.MJPEG);
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Builds the designer controls; a form made this way has no options, so Load fills
        /// nothing.
        /// </summary>
        public VideoSetForm_bw20120628NSA()
        {
            InitializeComponent();
            this.Icon = OEMResources.Items.FormIcon;
        }

        /// <summary>
        /// Chains to the parameterless constructor first. The cast to Camera throws
        /// InvalidCastException if a different IAMCamera implementation is passed.
        /// </summary>
        public VideoSetForm_bw20120628NSA(BDSeriesVideoOptions options, Peldatro.Camera.IAMCamera camera)
            : this()
        {
            this.Icon = OEMResources.Items.FormIcon;

            this.options = options;
            this.camera = (Camera)camera;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Runs only when options were supplied. The order matters: each mapping table must exist
        /// before its slider gets a value, and the model string must be filled before the model
        /// switches compare against it.
        /// </summary>
        private void VideoSetForm_Load( object sender, EventArgs e )
        {
            if( this.options != null )
            {
                // Set before any control changes so the rotation handler ignores the selections
                // made below; cleared again at the end of this block.
                isInitMode = true;

                // The model is fetched from the device only when it is missing, because every
                // model-specific branch below compares against it.
                if ( string.IsNullOrEmpty( camera.CamModel ) )
                {
                    camera.FillCamInfo();
                }

                availibleResolutions = options.GetAvailibleResolution();

                audioSettings1.LoadAudioFormats( options.AvailibleAudioCodecs, options.AudioFormat, options.AudioBitrate );
                // For the listed models the auto-iris and shutter-priority radios, sliders and
                // labels are disabled; every other model keeps them as designed.
                switch( camera.CamModel )
                {
                    case "BD4330DM":
                    case "BD4330DH":
                    case "BD4330D":
                    case "BD4330RH":
                    case "BD4330R":
                    case "BD4370D":
                        rbExposAutoIris.Enabled = trackExposAutoIrisMinSpeed.Enabled = lblExposAutoIrisMinSpeed.Enabled = rbExposShutPriority.Enabled = trackExposShutPriority.Enabled = lblExposShutPriority.Enabled = false;
                        break;

                    default:

                        break;
                }

                // Rows are added only for PAL and NTSC. Example: a stored value of 8 maps to
                // slider position 4, shown as 1/3 on PAL or 1/4 on NTSC.
                autoIrisMinSpeedMappingTable = new MappingTable();
                if( options.TVSystem == Peldatro.AudioVideoFormats.TVSystem.PAL )
                {
                    autoIrisMinSpeedMappingTable.Add( (double)1, (double)1, "1/25" );
                    autoIrisMinSpeedMappingTable.Add( (double)2, (double)2, "1/12" );
                    autoIrisMinSpeedMappingTable.Add( (double)4, (double)3, "1/6" );
                    autoIrisMinSpeedMappingTable.Add( (double)8, (double)4, "1/3" );
                    autoIrisMinSpeedMappingTable.Add( (double)25, (double)5, "1/1.5" );
                }
                else if( options.TVSystem == Peldatro.AudioVideoFormats.TVSystem.NTSC )
                {
                    autoIrisMinSpeedMappingTable.Add( (double)1, (double)1, "1/30" );
                    autoIrisMinSpeedMappingTable.Add( (double)2, (double)2, "1/15" );
                    autoIrisMinSpeedMappingTable.Add( (double)4, (double)3, "1/8" );
                    autoIrisMinSpeedMappingTable.Add( (double)8, (double)4, "1/4" );
                    autoIrisMinSpeedMappingTable.Add( (double)15, (double)5, "1/2" );
                    autoIrisMinSpeedMappingTable.Add( (double)30, (double)6, "1" );
                }
                // Maximum follows the row count (5 on PAL, 6 on NTSC) and is set before Value so
                // the default position, count minus one, is in range; on PAL that is position 4,
                // shown as 1/3.
                trackExposAutoIrisMinSpeed.Maximum = autoIrisMinSpeedMappingTable.Count;
                trackExposAutoIrisMinSpeed.Value = autoIrisMinSpeedMappingTable.Count - 1;

                // Unlike the auto-iris table, any system other than PAL gets the NTSC rows here.
                // Stored values are not in slider order: stored 50 is position 8 (1/50 on PAL)
                // while stored 1 is position 9 (1/25).
                autoShutMinSpeedMappingTable = new MappingTable();
                if( options.TVSystem == Peldatro.AudioVideoFormats.TVSystem.PAL )
                {
                    autoShutMinSpeedMappingTable.Add( (double)425, (double)1, "1/425" );
                    autoShutMinSpeedMappingTable.Add( (double)300, (double)2, "1/300" );
                    autoShutMinSpeedMappingTable.Add( (double)215, (double)3, "1/215" );
                    autoShutMinSpeedMappingTable.Add( (double)150, (double)4, "1/150" );
                    autoShutMinSpeedMappingTable.Add( (double)120, (double)5, "1/120" );
                    autoShutMinSpeedMappingTable.Add( (double)100, (double)6, "1/100" );
                    autoShutMinSpeedMappingTable.Add( (double)75, (double)7, "1/75" );
                    autoShutMinSpeedMappingTable.Add( (double)50, (double)8, "1/50" );
                    autoShutMinSpeedMappingTable.Add( (double)1, (double)9, "1/25" );
                    autoShutMinSpeedMappingTable.Add( (double)2, (double)10, "1/12" );
                    autoShutMinSpeedMappingTable.Add( (double)4, (double)11, "1/6" );
                    autoShutMinSpeedMappingTable.Add( (double)8, (double)12, "1/3" );
                    autoShutMinSpeedMappingTable.Add( (double)25, (double)13, "1/1.5" );
                }
                else
                {
                    autoShutMinSpeedMappingTable.Add( (double)500, (double)1, "1/500" );
                    autoShutMinSpeedMappingTable.Add( (double)350, (double)2, "1/350" );
                    autoShutMinSpeedMappingTable.Add( (double)250, (double)3, "1/250" );
                    autoShutMinSpeedMappingTable.Add( (double)180, (double)4, "1/180" );
                    autoShutMinSpeedMappingTable.Add( (double)120, (double)5, "1/120" );
                    autoShutMinSpeedMappingTable.Add( (double)100, (double)6, "1/100" );
                    autoShutMinSpeedMappingTable.Add( (double)90, (double)7, "1/90" );
                    autoShutMinSpeedMappingTable.Add( (double)60, (double)8, "1/60" );
                    autoShutMinSpeedMappingTable.Add( (double)1, (double)9, "1/30" );
                    autoShutMinSpeedMappingTable.Add( (double)2, (double)10, "1/15" );
                    autoShutMinSpeedMappingTable.Add( (double)4, (double)11, "1/8" );
                    autoShutMinSpeedMappingTable.Add( (double)8, (double)12, "1/4" );
                    autoShutMinSpeedMappingTable.Add( (double)15, (double)13, "1/2" );
                    autoShutMinSpeedMappingTable.Add( (double)30, (double)14, "1" );
                }
                // The default position is count minus one: 12 on PAL, shown as 1/3, or 13 on NTSC,
                // shown as 1/2.
                trackExposAutoShutMinSpeed.Maximum = autoShutMinSpeedMappingTable.Count;
                trackExposAutoShutMinSpeed.Value = autoShutMinSpeedMappingTable.Count - 1;

                // Stored value equals slider position in this table, and the exposure string
                // carries the shown text rather than the number, so the round trip goes through
                // GetRepresentation and GetInValueByRepresentation.
                shutPriorityMappingTable = new MappingTable();
                if( options.TVSystem == Peldatro.AudioVideoFormats.TVSystem.PAL )
                {
                    shutPriorityMappingTable.Add( (double)1, (double)1, "1/425" );
                    shutPriorityMappingTable.Add( (double)2, (double)2, "1/300" );
                    shutPriorityMappingTable.Add( (double)3, (double)3, "1/215" );
                    shutPriorityMappingTable.Add( (double)4, (double)4, "1/150" );
                    shutPriorityMappingTable.Add( (double)5, (double)5, "1/120" );
                    shutPriorityMappingTable.Add( (double)6, (double)6, "1/100" );
                    shutPriorityMappingTable.Add( (double)7, (double)7, "1/75" );
                    shutPriorityMappingTable.Add( (double)8, (double)8, "1/50" );
                    shutPriorityMappingTable.Add( (double)9, (double)9, "1/25" );
                }
                else
                {
                    shutPriorityMappingTable.Add( (double)1, (double)1, "1/500" );
                    shutPriorityMappingTable.Add( (double)2, (double)2, "1/350" );
                    shutPriorityMappingTable.Add( (double)3, (double)3, "1/250" );
                    shutPriorityMappingTable.Add( (double)4, (double)4, "1/180" );
                    shutPriorityMappingTable.Add( (double)5, (double)5, "1/120" );
                    shutPriorityMappingTable.Add( (double)6, (double)6, "1/100" );
                    shutPriorityMappingTable.Add( (double)7, (double)7, "1/90" );
                    shutPriorityMappingTable.Add( (double)8, (double)8, "1/60" );
                    shutPriorityMappingTable.Add( (double)9, (double)9, "1/30" );
                }
                trackExposShutPriority.Maximum = shutPriorityMappingTable.Count;
                // Defaults to the last row, position 9, shown as 1/25 on PAL or 1/30 on NTSC.
                trackExposShutPriority.Value = shutPriorityMappingTable.Count;

                // The stored value is the number that follows the fixedshutter prefix in the
                // exposure string; for example, stored 100 is slider position 11, shown as 1/100
                // on both systems.
                fixShutMappingTable = new MappingTable();
                if( options.TVSystem == Peldatro.AudioVideoFormats.TVSystem.PAL )
                {
                    fixShutMappingTable.Add( (double)1, (double)1, "1/10000" );
                    fixShutMappingTable.Add( (double)2, (double)2, "1/3500" );
                    fixShutMappingTable.Add( (double)4, (double)3, "1/2500" );
                    fixShutMappingTable.Add( (double)8, (double)4, "1/1250" );
                    fixShutMappingTable.Add( (double)16, (double)5, "1/600" );
                    fixShutMappingTable.Add( (double)23, (double)6, "1/425" );
                    fixShutMappingTable.Add( (double)33, (double)7, "1/300" );
                    fixShutMappingTable.Add( (double)46, (double)8, "1/215" );
                    fixShutMappingTable.Add( (double)66, (double)9, "1/150" );
                    fixShutMappingTable.Add( (double)83, (double)10, "1/120" );
                    fixShutMappingTable.Add( (double)100, (double)11, "1/100" );
                    fixShutMappingTable.Add( (double)133, (double)12, "1/75" );
                    fixShutMappingTable.Add( (double)200, (double)13, "1/50" );
                    fixShutMappingTable.Add( (double)400, (double)14, "1/25" );
                    fixShutMappingTable.Add( (double)833, (double)15, "1/12" );
                    fixShutMappingTable.Add( (double)1666, (double)16, "1/6" );
                    fixShutMappingTable.Add( (double)3333, (double)17, "1/3" );
                    fixShutMappingTable.Add( (double)6666, (double)18, "1/1.5" );
                }
                else
                {
                    fixShutMappingTable.Add( (double)1, (double)1, "1/10000" );
                    fixShutMappingTable.Add( (double)3, (double)2, "1/3000" );
                    fixShutMappingTable.Add( (double)5, (double)3, "1/2000" );
                    fixShutMappingTable.Add( (double)10, (double)4, "1/1000" );
                    fixShutMappingTable.Add( (double)14, (double)5, "1/725" );
                    fixShutMappingTable.Add( (double)20, (double)6, "1/500" );
                    fixShutMappingTable.Add( (double)28, (double)7, "1/350" );
                    fixShutMappingTable.Add( (double)40, (double)8, "1/250" );
                    fixShutMappingTable.Add( (double)56, (double)9, "1/180" );
                    fixShutMappingTable.Add( (double)83, (double)10, "1/120" );
                    fixShutMappingTable.Add( (double)100, (double)11, "1/100" );
                    fixShutMappingTable.Add( (double)111, (double)12, "1/90" );
                    fixShutMappingTable.Add( (double)167, (double)13, "1/60" );
                    fixShutMappingTable.Add( (double)333, (double)14, "1/30" );
                    fixShutMappingTable.Add( (double)667, (double)15, "1/15" );
                    fixShutMappingTable.Add( (double)1250, (double)16, "1/8" );
                    fixShutMappingTable.Add( (double)2500, (double)17, "1/4" );
                    fixShutMappingTable.Add( (double)5000, (double)18, "1/2" );
                    fixShutMappingTable.Add( (double)10000, (double)19, "1" );
                }
                // The designer caps this slider at 16; here it widens to 18 rows on PAL or 19
                // otherwise. Position 9 is the default, shown as 1/150 on PAL or 1/180 on NTSC.
                trackExposFixShut.Maximum = fixShutMappingTable.Count;
                trackExposFixShut.Value = 9;

                // Exposure is matched in lower case. Only the matching branch enables its own
                // slider; the other sliders keep whatever Enabled state they already had.
                switch( options.Exposure.ToLower() )
                {
                    case "autoiris":
                        rbExposAutoIris.Checked = trackExposAutoIrisMinSpeed.Enabled = true;
                        // The stored minimum shutter speed becomes a slider position, e.g. 4 on
                        // PAL becomes position 3, shown as 1/6.
                        trackExposAutoIrisMinSpeed.Value = (int)autoIrisMinSpeedMappingTable.GetInValueByExtValue( options.MinShutterSpeed );
                        break;

                    case "auto":
                        rbExposAutoShut.Checked = trackExposAutoShutMinSpeed.Enabled = true;
                        trackExposAutoShutMinSpeed.Value = (int)autoShutMinSpeedMappingTable.GetInValueByExtValue( options.MinShutterSpeed );
                        break;

                    default:
                        {
                            string val = options.Exposure.ToLower();

                            // The length test requires a suffix after the 12-character prefix, so
                            // a bare fixedshutter falls through. Example: fixedshutter100 parses
                            // 100, which becomes position 11 (1/100).
                            if( val.Length > "fixedshutter".Length && val.Substring( 0, 12 ) == "fixedshutter" )
                            {
                                rbExposFixShut.Checked = true;
                                int fixShutValue = 0;
                                // If the suffix is not an integer, the radio stays checked but the
                                // slider keeps default position 9 and its Enabled state is not
                                // touched.
                                if( int.TryParse( val.Substring( 12 ), out fixShutValue ) )
                                {
                                    trackExposFixShut.Value = (int)fixShutMappingTable.GetInValueByExtValue( fixShutValue );
                                    trackExposFixShut.Enabled = true;
                                }
                            }
                            else if( val.Length > "shutterpriority".Length && val.Substring( 0, 15 ) == "shutterpriority" )
                            {
                                // Reached for shutterpriority followed by text; the 15-character
                                // prefix is cut off and underscores become slashes, so
                                // shutterpriority1_100 looks up 1/100, which is position 6.
                                rbExposShutPriority.Checked = true;

                                trackExposShutPriority.Value = (int)shutPriorityMappingTable.GetInValueByRepresentation( val.Substring( 15 ).Replace( "_", "/" ) );
                                trackExposShutPriority.Enabled = true;
                            }
                            break;
                        }
                }

                // Rotation strings map to indices 0 to 5 in the same order OK writes them back;
                // unsupported or unknown values select index 0 and disable the combo, which also
                // makes OK keep the stored rotation.
                switch( options.Rotation )
                {
                    case "unsupported":
                        cbImageRotate.SelectedIndex = 0;
                        cbImageRotate.Enabled = false;
                        break;

                    case "0": cbImageRotate.SelectedIndex = 0; break;
                    case "flip": cbImageRotate.SelectedIndex = 1; break;
                    case "mirror": cbImageRotate.SelectedIndex = 2; break;
                    case "clockwise": cbImageRotate.SelectedIndex = 3; break;
                    case "rotate": cbImageRotate.SelectedIndex = 4; break;
                    case "counterclockwise": cbImageRotate.SelectedIndex = 5; break;

                    default:
                        cbImageRotate.SelectedIndex = 0;
                        cbImageRotate.Enabled = false;
                        break;
                }

                // The designer range of 1 to 11 for red gain is replaced by 0 to 127 on both gain
                // sliders before the stored gains are applied.
                trackRedGain.Minimum = 0;
                trackRedGain.Maximum = 127;
                trackRedGain.SmallChange = 1;
                trackRedGain.LargeChange = 10;
                trackRedGain.TickFrequency = 1;
                trackRedGain.Value = options.WBRedGain;

                trackBlueGain.Minimum = 0;
                trackBlueGain.Maximum = 127;
                trackBlueGain.SmallChange = 1;
                trackBlueGain.LargeChange = 10;
                trackBlueGain.TickFrequency = 1;
                trackBlueGain.Value = options.WBBlueGain;

                // The gain sliders are enabled only when the mode string starts with manual; auto
                // and ATW leave their Enabled state as it was.
                switch( options.WhiteBalance.ToLower() )
                {
                    case "auto": 
                        rbWhiteBalAuto.Checked = true;
                        break;

                    case "atw": 
                        rbWhiteBalATW.Checked = true;
                        break;

                    default:
                        {
                            string val = options.WhiteBalance.ToLower();
                            if( val.StartsWith( "manual" ) )
                            {
                                rbWhiteBalManual.Checked = true;
                                trackRedGain.Enabled = trackBlueGain.Enabled = true;
                            }
                        }
                        break;
                }

                // An unrecognized WDR string disables the combo, so OK leaves the stored WDR value
                // as it was.
                switch( options.FunctionWDR.ToLower() )
                {
                    case "off": cbFunctionWDR.SelectedIndex = 0; break;
                    case "1": cbFunctionWDR.SelectedIndex = 1; break;
                    case "2": cbFunctionWDR.SelectedIndex = 2; break;
                    case "3": cbFunctionWDR.SelectedIndex = 3; break;
                    case "4": cbFunctionWDR.SelectedIndex = 4; break;

                    default:
                        cbFunctionWDR.Enabled = false;
                        break;
                }

                // Each RemoveAt(4) shifts the next item down into index 4, so four calls drop
                // items 4 to 7 and keep the first four, off through high.
                if ( camera.IsFirmwareSeries_bw20141112NSA )
                {
                    cbFunction3DNR.Items.RemoveAt(4);
                    cbFunction3DNR.Items.RemoveAt(4);
                    cbFunction3DNR.Items.RemoveAt(4);
                    cbFunction3DNR.Items.RemoveAt(4);
                }

                // Indices follow the designer item order and match the strings OK writes; an
                // unrecognized string disables the combo.
                switch( options.Function3DNR.ToLower() )
                {
                    case "off": cbFunction3DNR.SelectedIndex = 0; break;
                    case "low": cbFunction3DNR.SelectedIndex = 1; break;
                    case "middle": cbFunction3DNR.SelectedIndex = 2; break;
                    case "high": cbFunction3DNR.SelectedIndex = 3; break;
                    case "spq": cbFunction3DNR.SelectedIndex = 4; break;
                    case "spq,3dnrlow": cbFunction3DNR.SelectedIndex = 5; break;
                    case "spq,3dnrmiddle": cbFunction3DNR.SelectedIndex = 6; break;
                    case "spq,3dnrhigh": cbFunction3DNR.SelectedIndex = 7; break;

                    default:
                        cbFunction3DNR.Enabled = false;
                        break;
                }

                // The IR combo has no designer items; it is enabled and filled only when
                // FunctionIR is not an empty string.
                cbFunctionIR.Enabled = ( options.FunctionIR != "" );
                if( cbFunctionIR.Enabled )
                {
                    // Depending on the model test, either seven entries or four (auto, on, off,
                    // intelligent) are added; in both lists the intelligent entry is last.
                    if( camera.CamModel.Contains( "R" ) || camera.CamModel.Contains( "DV" ) && camera.CamModel != "BD4330DVH" || camera.CamModel != "BD43CW" )
                    {
                        cbFunctionIR.Items.Add( Messages.Auto );
                        cbFunctionIR.Items.Add( Messages.On );
                        cbFunctionIR.Items.Add( Messages.Off );
                        cbFunctionIR.Items.Add( Messages.Lightsensor );
                        cbFunctionIR.Items.Add( Messages.IrOn );
                        cbFunctionIR.Items.Add( Messages.IrOff );
                        cbFunctionIR.Items.Add( Messages.Intelligent );
                    }
                    else
                    {
                        cbFunctionIR.Items.Add( Messages.Auto );
                        cbFunctionIR.Items.Add( Messages.On);
                        cbFunctionIR.Items.Add( Messages.Off );
                        cbFunctionIR.Items.Add( Messages.Intelligent );
                    }

                    // Matching is done in lower case; indices 1 and 2 hold on and off in both
                    // lists.
                    switch( options.FunctionIR.ToLower() )
                    {
                        case "auto":
                            cbFunctionIR.SelectedIndex = 0;
                            break;

                        case "manualon":
                            cbFunctionIR.SelectedIndex = 1;
                            break;

                        case "manualoff":
                            cbFunctionIR.SelectedIndex = 2;
                            break;

                        case "lightsensor":
                            cbFunctionIR.SelectedIndex = 3;
                            break;

                        case "lighton":
                            cbFunctionIR.SelectedIndex = 4;
                            break;

                        case "lightoff":
                            cbFunctionIR.SelectedIndex = 5;
                            break;

                        // smart selects the last entry, so it lands on the intelligent entry
                        // whichever list was built. A string with no case here leaves nothing
                        // selected.
                        case "smart":
                            cbFunctionIR.SelectedIndex = cbFunctionIR.Items.Count - 1;
                            break;
                    }
                }

                // BLC is loaded for every model; for BD4330RH the box is only disabled, so OK
                // writes the loaded value back unchanged.
                checkBoxBLC.Checked = options.BLC;
                if( camera.CamModel == "BD4330RH" )
                {
                    checkBoxBLC.Enabled = false;
                }

                // StreamDisplayState is a flag set: without the Enable bit the display group is
                // greyed out, and the Stretch bit picks the radio either way.
                if( ( camera.SpecialParams.StreamDisplayState & VideoSource.VideoStreamDisplayState.Enable ) != VideoSource.VideoStreamDisplayState.Enable )
                {
                    gbVideoStreamSettings.Enabled = false;
                }

                if( ( camera.SpecialParams.StreamDisplayState & VideoSource.VideoStreamDisplayState.Stretch ) == VideoSource.VideoStreamDisplayState.Stretch )
                {
                    rbVideoAlwaysDisplay.Checked = true;
                }
                else
                {
                    rbVideoNotDisplay.Checked = true;
                }

                // The scale group is usable only when the ImageCropSupported bit is set; the Crop
                // bit decides which radio starts checked.
                this.gbScaleSettings.Enabled = ( camera.SpecialParams.IsImageCropEnabled & VideoSource.ImageCrop.ImageCropSupported ) == VideoSource.ImageCrop.ImageCropSupported;

                if( ( camera.SpecialParams.IsImageCropEnabled & VideoSource.ImageCrop.Crop ) == VideoSource.ImageCrop.Crop )
                {
                    rbCrop.Checked = true;
                }
                else
                {
                    rbField.Checked = true;
                }

                // The profile editor is given the camera's limit and profiles and drawn; its
                // change handler is attached only afterwards.
                this.profileSettings1.MaxActiveProfileCount = camera.MaxActiveProfileCount;
                this.profileSettings1.NeedPriviosProfileActivate = true;
                this.profileSettings1.DrawProfileSettings( camera.AvailableProfiles, camera.CurrentProfile );
                this.profileSettings1.AvailableProfileChanged += new AvailableProfileChanged( this.profileSettings1_AvailableProfileChanged );

                // HTTP is shown but cannot be picked by the user. With RTSP on, the radio matching
                // the transport type is checked; with RTSP off, HTTP is checked and both RTSP
                // radios are cleared.
                this.rbHttp.Enabled = false;
                if( options.RtspEnabled )
                {
                    this.rbRtspUdp.Checked = options.TransportProtocolType == VideoSource.NET_PROTOCOL_TYPE.UDP;
                    this.rbRtspTcp.Checked = options.TransportProtocolType == VideoSource.NET_PROTOCOL_TYPE.TCP;
                    this.rbHttp.Checked = false;
                }
                else
                {
                    this.rbHttp.Checked = true;
                    this.rbRtspUdp.Checked = this.rbRtspTcp.Checked = false;
                }

                // From here on, user changes to the rotation combo go through the model check.
                isInitMode = false;
            }
        }

        /// <summary>
        /// Runs on each profile change in the editor: the camera recomputes its resolutions from
        /// the edited list and the operation, and a true result shows a warning.
        /// </summary>
        void profileSettings1_AvailableProfileChanged( object sender, AvailableProfileOperation operation )
        {
            if( camera.UpdateAvailableResolutions( this.profileSettings1.NewAvailableProfiles, operation ) )
            {
                MessageBox.Show( Messages.UpdateAvailableResolutions, Messages.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning );
            }
        }

        /// <summary>
        /// Copies the controls back into options and the camera. DialogResult is set only after
        /// every step succeeds; if any step throws, the exception is published, the dialog stays
        /// open, and whatever was written before the failure stays written.
        /// </summary>
        private void btOk_Click( object sender, EventArgs e )
        {
            try
            {
                // Rotation is written only when it was supported at load and the combo is still
                // enabled.
                if( options.Rotation != "unsupported" && cbImageRotate.Enabled )
                {
                    switch( cbImageRotate.SelectedIndex )
                    {
                        case 0: options.Rotation = "0"; break;
                        case 1: options.Rotation = "flip"; break;
                        case 2: options.Rotation = "mirror"; break;
                        case 3: options.Rotation = "clockwise"; break;
                        case 4: options.Rotation = "rotate"; break;
                        case 5: options.Rotation = "counterclockwise"; break;
                    }
                }

                // One exposure branch runs, tested in radio order; the minimum shutter speed is
                // written only when its slider is enabled. Example: auto-iris at position 4 on PAL
                // stores 8.
                if( rbExposAutoIris.Checked )
                {
                    options.Exposure = "autoiris";
                    if( trackExposAutoIrisMinSpeed.Enabled )
                    {
                        options.MinShutterSpeed = (int)autoIrisMinSpeedMappingTable.GetExtValueByInValue( (int)trackExposAutoIrisMinSpeed.Value );
                    }
                }
                else if( rbExposAutoShut.Checked )
                {
                    options.Exposure = "auto";
                    if( trackExposAutoShutMinSpeed.Enabled )
                    {
                        options.MinShutterSpeed = (int)autoShutMinSpeedMappingTable.GetExtValueByInValue( (int)trackExposAutoShutMinSpeed.Value );
                    }
                }
                else if( rbExposShutPriority.Checked )
                {
                    // The shown text is stored with the slash replaced by an underscore, e.g.
                    // position 6 on PAL gives shutterpriority1_100, which Load parses back.
                    options.Exposure = "shutterpriority" + shutPriorityMappingTable.GetRepresentation( (int)trackExposShutPriority.Value ).Replace( "/", "_" );
                }
                else if( rbExposFixShut.Checked )
                {
                    // The stored value for the slider position is appended, e.g. position 11 gives
                    // fixedshutter100.
                    options.Exposure = "fixedshutter" + fixShutMappingTable.GetExtValueByInValue( (int)trackExposFixShut.Value ).ToString();
                }

                // ATW is written in upper case; Load lower-cases before comparing, so it reads
                // back either way. Gains are saved only in manual mode, and the byte cast fits the
                // 0 to 127 slider range.
                if( rbWhiteBalAuto.Checked )
                {
                    options.WhiteBalance = "auto";
                }
                else if( rbWhiteBalATW.Checked )
                {
                    options.WhiteBalance = "ATW";
                }
                else if( rbWhiteBalManual.Checked )
                {
                    options.WhiteBalance = "manual";
                    if( trackBlueGain.Enabled )
                    {
                        options.WBBlueGain = (byte)trackBlueGain.Value;
                    }
                    if( trackRedGain.Enabled )
                    {
                        options.WBRedGain = (byte)trackRedGain.Value;
                    }
                }

                // Audio format and bitrate are read from the audio control on every OK, changed or
                // not.
                options.AudioFormat         = this.audioSettings1.GetAudioAudioFormat();
                options.AudioBitrate        = this.audioSettings1.GetAudioBitrate();
                
                // The index-to-string mapping mirrors the WDR switch in Load.
                if( this.cbFunctionWDR.Enabled )
                {
                    switch( this.cbFunctionWDR.SelectedIndex )
                    {
                        case 0: options.FunctionWDR = "off"; break;
                        case 1: options.FunctionWDR = "1"; break;
                        case 2: options.FunctionWDR = "2"; break;
                        case 3: options.FunctionWDR = "3"; break;
                        case 4: options.FunctionWDR = "4"; break;
                    }
                }
                
                // Indices 4 to 7 exist only when the firmware flag did not trim the list in Load.
                if( this.cbFunction3DNR.Enabled )
                {
                    switch( this.cbFunction3DNR.SelectedIndex )
                    {
                        case 0: options.Function3DNR = "off"; break;
                        case 1: options.Function3DNR = "low"; break;
                        case 2: options.Function3DNR = "middle"; break;
                        case 3: options.Function3DNR = "high"; break;
                        case 4: options.Function3DNR = "spq"; break;
                        case 5: options.Function3DNR = "spq,3dnrlow"; break;
                        case 6: options.Function3DNR = "spq,3dnrmiddle"; break;
                        case 7: options.Function3DNR = "spq,3dnrhigh"; break;
                    }
                }

                // Skipped when Load found no IR setting, so FunctionIR keeps its loaded value.
                if( cbFunctionIR.Enabled )
                {
                    // The last entry is tested first because in the four-entry list index 3 is the
                    // intelligent entry, not lightsensor.
                    if( cbFunctionIR.SelectedIndex == cbFunctionIR.Items.Count - 1 )
                    {
                        options.FunctionIR = "smart";
                    }
                    else
                    {
                        switch( this.cbFunctionIR.SelectedIndex )
                        {
                            case 0: options.FunctionIR = "auto"; break;
                            case 1: options.FunctionIR = "manualon"; break;
                            case 2: options.FunctionIR = "manualoff"; break;
                            case 3: options.FunctionIR = "lightsensor"; break;
                            case 4: options.FunctionIR = "lighton"; break;
                            case 5: options.FunctionIR = "lightoff"; break;
                        }
                    }
                }

                options.BLC = checkBoxBLC.Checked;

                // The display radio maps to Resize or Stretch, and the scale radio to Crop or
                // Field, on the camera's special parameters.
                this.camera.SpecialParams.StreamDisplayState = rbVideoNotDisplay.Checked ? VideoSource.VideoStreamDisplayState.Resize : VideoSource.VideoStreamDisplayState.Stretch;
                this.camera.SpecialParams.IsImageCropEnabled = rbCrop.Checked ? VideoSource.ImageCrop.Crop : VideoSource.ImageCrop.Field;

                // RTSP counts as enabled when either RTSP radio is checked; TCP is chosen if its
                // radio is checked, otherwise UDP.
                options.RtspEnabled = this.rbRtspUdp.Checked || this.rbRtspTcp.Checked;
                if( options.RtspEnabled )
                {
                    options.TransportProtocolType = this.rbRtspTcp.Checked ? VideoSource.NET_PROTOCOL_TYPE.TCP : VideoSource.NET_PROTOCOL_TYPE.UDP;
                }

                // The editor's current and available profiles replace the camera's, and the
                // reconnect flag is raised so the new settings are applied.
                this.camera.CurrentProfile = this.profileSettings1.NewCurrentProfile;
                this.camera.AvailableProfiles = this.profileSettings1.NewAvailableProfiles;

                this.camera.NeedReconnect = true;
                        
                // Setting DialogResult closes a modal form and returns OK to the caller.
                this.DialogResult = DialogResult.OK;
            }
            catch( Exception ex )
            {
                // Errors are published instead of shown to the user, and the form stays open.
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish( ex );
            }
        }

        /// <summary>
        /// Resets controls and some options to defaults without closing the form. It reads the
        /// mapping tables, so Load must have run with options set. Slider positions match Load's
        /// defaults; WDR, 3DNR, IR, BLC, display, crop and transport are left alone.
        /// </summary>
        private void btDefaultVideoSettings_Click( object sender, EventArgs e )
        {
            // A resolution is reset only if one is defined for that format, so a format with an
            // undefined resolution stays undefined.
            if ( options.ResolutionRepresentation_H264 != Peldatro.AudioVideoFormats.VideoResolution.UndefinedRepresentation )
            {
                options.ResolutionRepresentation_H264 = "1280x720";
            }

            if ( options.ResolutionRepresentation_MJPEG != Peldatro.AudioVideoFormats.VideoResolution.UndefinedRepresentation )
            {
                options.ResolutionRepresentation_MJPEG = "1280x720";
            }

            this.audioSettings1.SetDefaultAudioSettings();
            // Bitrate and quality are written straight into options rather than into a control on
            // this form.
            options.Bitrate_H264          = 2048;
            options.MjpegQFactor          = 35;

            cbImageRotate.SelectedIndex   = 0;
            trackExposAutoIrisMinSpeed.Value = autoIrisMinSpeedMappingTable.Count - 1;
            trackExposAutoShutMinSpeed.Value = autoShutMinSpeedMappingTable.Count - 1;
            trackExposShutPriority.Value = shutPriorityMappingTable.Count;
            trackExposFixShut.Value = 9;
            // Setting Checked in code does not raise Click, so the Click handlers are called
            // directly to bring the slider Enabled states in line.
            rbExposAutoShut.Checked       = true;
            rbExposuse_CheckedChanged( sender, e );
            // The gains are set even though auto white balance then disables their sliders, so a
            // later switch to manual starts from these values.
            trackRedGain.Value            = 57;
            trackBlueGain.Value           = 54;
            rbWhiteBalAuto.Checked        = true;
            rbWhiteBalans_Click( sender, e );
        }

        /// <summary>
        /// Shared Click handler for the four exposure radios: enables the checked mode's slider and
        /// disables the other three; with none checked, all four are disabled. OK relies on these
        /// Enabled states.
        /// </summary>
        private void rbExposuse_CheckedChanged( object sender, EventArgs e )
        {
            if( rbExposAutoIris.Checked )
            {
                trackExposAutoIrisMinSpeed.Enabled = true;
                trackExposAutoShutMinSpeed.Enabled = trackExposShutPriority.Enabled = trackExposFixShut.Enabled = false;
            }
            else if( rbExposAutoShut.Checked )
            {
                trackExposAutoShutMinSpeed.Enabled = true;
                trackExposAutoIrisMinSpeed.Enabled = trackExposShutPriority.Enabled = trackExposFixShut.Enabled = false;
            }
            else if( rbExposShutPriority.Checked )
            {
                trackExposShutPriority.Enabled = true;
                trackExposAutoIrisMinSpeed.Enabled = trackExposAutoShutMinSpeed.Enabled = trackExposFixShut.Enabled = false;
            }
            else if( rbExposFixShut.Checked )
            {
                trackExposFixShut.Enabled = true;
                trackExposAutoIrisMinSpeed.Enabled = trackExposAutoShutMinSpeed.Enabled = trackExposShutPriority.Enabled = false;
            }
            else
            {
                trackExposAutoIrisMinSpeed.Enabled = trackExposAutoShutMinSpeed.Enabled = trackExposShutPriority.Enabled = trackExposFixShut.Enabled = false;
            }
        }

        /// <summary>
        /// Shared Click handler for the three white balance radios; only manual enables the two
        /// gain sliders.
        /// </summary>
        private void rbWhiteBalans_Click( object sender, EventArgs e )
        {
            if( rbWhiteBalManual.Checked )
            {
                trackBlueGain.Enabled = trackRedGain.Enabled = true;
            }
            else
            {
                trackBlueGain.Enabled = trackRedGain.Enabled = false;
            }
        }

        /// <summary>
        /// Shows the text for the slider position, e.g. position 5 on NTSC shows 1/2. If the lookup
        /// throws, for instance while the table has not been built yet, the label shows ??.
        /// </summary>
        private void trackExposAutoIrisMinSpeed_ValueChanged( object sender, EventArgs e )
        {
            try
            {
                lblExposAutoIrisMinSpeed.Text = autoIrisMinSpeedMappingTable.GetRepresentation( (int)trackExposAutoIrisMinSpeed.Value );
            }
            catch
            {
                lblExposAutoIrisMinSpeed.Text = "??";
            }
        }

        /// <summary>
        /// Same pattern for the auto-shutter slider; position 13 on PAL shows 1/1.5.
        /// </summary>
        private void trackExposAutoShutMinSpeed_ValueChanged( object sender, EventArgs e )
        {
            try
            {
                lblExposAutoShutMinSpeed.Text = autoShutMinSpeedMappingTable.GetRepresentation( (int)trackExposAutoShutMinSpeed.Value );
            }
            catch
            {
                lblExposAutoShutMinSpeed.Text = "??";
            }
        }

        /// <summary>
        /// Reads the position from sender, which works because this handler is attached only to
        /// trackExposShutPriority.
        /// </summary>
        private void trackExposShutPriority_ValueChanged( object sender, EventArgs e )
        {
            try
            {
                lblExposShutPriority.Text = shutPriorityMappingTable.GetRepresentation( (int)( (TrackBar)sender ).Value );
            }
            catch
            {
                lblExposShutPriority.Text = "??";
            }
        }

        /// <summary>
        /// Same pattern for the fixed shutter slider; position 19 exists only in the NTSC table,
        /// where it shows 1.
        /// </summary>
        private void trackExposFixShut_ValueChanged( object sender, EventArgs e )
        {
            try
            {
                lblExposFixShut.Text = fixShutMappingTable.GetRepresentation( (int)( (TrackBar)sender ).Value );
            }
            catch
            {
                lblExposFixShut.Text = "??";
            }
        }

        /// <summary>
        /// The gain labels show the raw position, e.g. 57 for red after the defaults button.
        /// </summary>
        private void trackRedGain_ValueChanged( object sender, EventArgs e )
        {
            try
            {
                lbRGainVal.Text = ( (TrackBar)sender ).Value.ToString();
            }
            catch
            {
                lbRGainVal.Text = "??";
            }
        }

        private void trackBlueGain_ValueChanged( object sender, EventArgs e )
        {
            try
            {
                lbBGainVal.Text = ( (TrackBar)sender ).Value.ToString();
            }
            catch
            {
                lbBGainVal.Text = "??";
            }
        }

        /// <summary>
        /// Ignores changes made while Load fills the form. For three models with an enabled MJPEG
        /// profile, indices 3 and 5 (clockwise and counterclockwise) are refused with a warning and
        /// the combo returns to 0, which raises this handler again but passes the check.
        /// </summary>
        private void cbImageRotate_SelectedIndexChanged( object sender, EventArgs e )
        {
            if( isInitMode == false )
            {
                int selectedIndex = ( (ComboBox)sender ).SelectedIndex;

                if( ( camera.CamModel == "BD3570DVZ" ||
                      camera.CamModel == "BD4370DV" ||
                      camera.CamModel == "BD4330DV" ) &&
                    this.isMjpegEnabled )
                {
                    if( selectedIndex == 3 ||
                        selectedIndex == 5 )
                    {
                        MessageBox.Show( Messages.MSG_RotateNotSupported, Messages.Warning, MessageBoxButtons.OK );
                        ( (ComboBox)sender ).SelectedIndex = 0;
                    }
                }
            }
        }

        #endregion Methods
    }
}
