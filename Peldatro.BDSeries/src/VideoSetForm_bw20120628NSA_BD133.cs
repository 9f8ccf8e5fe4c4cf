/*
 * Lets a user edit camera video, exposure, white balance, image, stream, transport and profile
 * settings in a dialog, and writes the choices back into a BDSeriesVideoOptions object and the
 * Camera it was opened with. The constructor stores both objects and adds the washer page. The
 * Load handler builds five MappingTables and fills the controls from the options. Each table pairs
 * a camera-side value with a 1-based slider position and a label. The ValueChanged handlers use
 * the same tables to caption the sliders, and btOk_Click maps slider positions back to camera
 * values. All tables are built in Load, so no handler that reads them works before Load has run
 * with non-null options.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Peldatro.Camera;
using VideoSource = VideoSource;
using Peldatro.Resources;

using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.BDSeries
{
    public partial class VideoSetForm_bw20120628NSA_BD133 : Form
    {
        /// <summary>
        /// Created only by the parameterized constructor, so it stays null when the form is built
        /// with the parameterless one.
        /// </summary>
        private WasherOptionsGUI washerOptionsGUI;
        public WasherOptionsGUI WasherOptionsGUI
        {
            get { return washerOptionsGUI; }
        }

        #region Constructor

        /// <summary>
        /// Only builds the designer controls; options and camera stay null, so VideoSetForm_Load
        /// leaves every control at its designer state.
        /// </summary>
        public VideoSetForm_bw20120628NSA_BD133()
        {
            InitializeComponent();
            Icon = OEMResources.Items.FormIcon;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so InitializeComponent has already
        /// created tpWasher before the washer control is added to it.
        /// </summary>
        public VideoSetForm_bw20120628NSA_BD133(BDSeriesVideoOptions options, IAMCamera camera, WasherConfiguration WasherConfiguration, WasherConfigurationOptions WasherConfigurationOptions, ICollection<PresetDescription> PresetNameList) : this()
        {
            Icon = OEMResources.Items.FormIcon;
            // The washer page shows this control docked to fill the tab; callers read it back
            // through the WasherOptionsGUI property.
            washerOptionsGUI = new WasherOptionsGUI(WasherConfiguration, WasherConfigurationOptions, PresetNameList);
            tpWasher.Controls.Add(washerOptionsGUI);
            washerOptionsGUI.Dock = DockStyle.Fill;
            this.options = options;
            // The form uses members that IAMCamera does not expose, such as SpecialParams and
            // IsBD75onNSA, so the argument must really be a Camera; any other implementation fails
            // this cast with InvalidCastException.
            this.camera = (Camera)camera;
            // For this one model string the red and blue gain sliders are widened from the
            // designer range of 0..127 to 0..255. btOk_Click casts the slider values to byte, so
            // the widest range still fits.
            if (camera.CamModel == "B89X-3218")
            {
                trackBlueGain.Minimum = 0;
                trackBlueGain.Maximum = 255;

                trackRedGain.Minimum = 0;
                trackRedGain.Maximum = 255;
            }
        }

        #endregion

        #region Fields

        private Camera camera = null;

        /// <summary>
        /// The object the dialog reads in Load and writes in btOk_Click; the caller keeps the same
        /// instance and sees the edits after an OK result.
        /// </summary>
        private BDSeriesVideoOptions options;

        /// <summary>
        /// Set to true at the start of the Load work and back to false at its end; no other shown
        /// code reads it.
        /// </summary>
        private bool isInitMode = false;

        #endregion

        #region Mapping Tables

        /// <summary>
        /// Each table maps a camera value to a slider position (1..Count) and a label. Slider
        /// maxima are set from Count, so they must be built before any slider value is assigned.
        /// </summary>
        private MappingTable autoMaxShutGainMappingTable;
        private MappingTable shutterMappingTable;
        private MappingTable manualShutterMappingTable;
        private MappingTable irisMappingTable;
        private MappingTable pIrisMappingTable;

        #endregion

        #region Event Handlers

        /// <summary>
        /// Builds the mapping tables, applies defaults, then overwrites them with the values in
        /// options. The order matters: slider ranges must be widened before values are assigned,
        /// because TrackBar rejects values outside Minimum..Maximum.
        /// </summary>
        private void VideoSetForm_Load(object sender, EventArgs e)
        {
            // With null options, which the parameterless constructor leaves in place, nothing is
            // loaded and every control keeps its designer state.
            if (options != null)
            {
                isInitMode = true;

                // The table choices below compare CamModel against fixed model strings, so the
                // model must be read from the camera first if it is still empty.
                if (string.IsNullOrEmpty(camera.CamModel)) camera.FillCamInfo();

                #region Create mapping tables

                #region Expos Auto Max Shut Gain

                // Example: a MaxShutterGain of 3 from the camera maps to slider position 4 with
                // the caption "9dB", and saving position 4 writes 3 back.
                autoMaxShutGainMappingTable = new MappingTable();
                autoMaxShutGainMappingTable.Add(0, 1, "off");
                autoMaxShutGainMappingTable.Add(1, 2, "3dB");
                autoMaxShutGainMappingTable.Add(2, 3, "6dB");
                autoMaxShutGainMappingTable.Add(3, 4, "9dB");
                autoMaxShutGainMappingTable.Add(4, 5, "12dB");
                autoMaxShutGainMappingTable.Add(5, 6, "15dB");
                autoMaxShutGainMappingTable.Add(6, 7, "18dB");
                autoMaxShutGainMappingTable.Add(7, 8, "21dB");
                autoMaxShutGainMappingTable.Add(8, 9, "24dB");
                autoMaxShutGainMappingTable.Add(9, 10, "27dB");
                autoMaxShutGainMappingTable.Add(10, 11, "30dB");
                autoMaxShutGainMappingTable.Add(11, 12, "33dB");
                autoMaxShutGainMappingTable.Add(12, 13, "36dB");
                autoMaxShutGainMappingTable.Add(13, 14, "39dB");
                autoMaxShutGainMappingTable.Add(14, 15, "42dB");
                autoMaxShutGainMappingTable.Add(15, 16, "45dB");
                autoMaxShutGainMappingTable.Add(16, 17, "48dB");
                autoMaxShutGainMappingTable.Add(17, 18, "51dB");
                autoMaxShutGainMappingTable.Add(18, 19, "54dB");
                autoMaxShutGainMappingTable.Add(19, 20, "57dB");

                // The designer sets a maximum of 16, which is too small for the 20 entries here;
                // the range is widened to match the table.
                trackExposAutoMaxShutGain.Maximum = autoMaxShutGainMappingTable.Count;

                #endregion

                #region P-Iris

                // Camera values run downward while slider positions run upward. An exposure of
                // "piris11" lands on position 1 ("F4.8"), and "piris3" on position 9 ("F19").
                pIrisMappingTable = new MappingTable();

                pIrisMappingTable.Add(11, 1, "F4.8");
                pIrisMappingTable.Add(10, 2, "F5.6");
                pIrisMappingTable.Add(9, 3, "F6.8");
                pIrisMappingTable.Add(8, 4, "F8.0");
                pIrisMappingTable.Add(7, 5, "F9.6");
                pIrisMappingTable.Add(6, 6, "F11");
                pIrisMappingTable.Add(5, 7, "F14");
                pIrisMappingTable.Add(4, 8, "F16");
                pIrisMappingTable.Add(3, 9, "F19");

                trackExposPIris.Maximum = pIrisMappingTable.Count;

                #endregion

                #region Expos Shutter Priority

                // The entries depend on the TV system, and within the PAL branch also on the model
                // and the IsBD75onNSA flag. The table is rebuilt from scratch in the flag case, so
                // it wins over the earlier entries.
                shutterMappingTable = new MappingTable();

                if (options.TVSystem == Peldatro.AudioVideoFormats.TVSystem.PAL)
                {
                    shutterMappingTable.Add(21, 1, "1/10000");
                    shutterMappingTable.Add(20, 2, "1/6000");
                    shutterMappingTable.Add(19, 3, "1/3500");
                    shutterMappingTable.Add(18, 4, "1/2500");
                    shutterMappingTable.Add(17, 5, "1/1750");
                    shutterMappingTable.Add(16, 6, "1/1250");
                    shutterMappingTable.Add(15, 7, "1/1000");
                    shutterMappingTable.Add(14, 8, "1/600");
                    shutterMappingTable.Add(13, 9, "1/425");
                    shutterMappingTable.Add(12, 10, "1/300");
                    shutterMappingTable.Add(11, 11, "1/215");
                    shutterMappingTable.Add(10, 12, "1/150");
                    shutterMappingTable.Add(9, 13, "1/120");
                    shutterMappingTable.Add(8, 14, "1/100");
                    shutterMappingTable.Add(7, 15, "1/75");
                    shutterMappingTable.Add(6, 16, "1/50");
                    
                    // For one model string the slowest PAL entry is left out, so the table has 16
                    // entries instead of 17 and the slider maximum drops with it.
                    if (camera.CamModel != "BD137P")
                    {
                        shutterMappingTable.Add(5, 17, "1/25");
                    }
                    // This replacement drops the camera value 5 entry even for models that
                    // received it above, leaving 16 entries.
                    if (camera.IsBD75onNSA)
                    {
                        shutterMappingTable = new MappingTable();

                        shutterMappingTable.Add(21, 1, "1/10000");
                        shutterMappingTable.Add(20, 2, "1/6000");
                        shutterMappingTable.Add(19, 3, "1/3500");
                        shutterMappingTable.Add(18, 4, "1/2500");
                        shutterMappingTable.Add(17, 5, "1/1750");
                        shutterMappingTable.Add(16, 6, "1/1250");
                        shutterMappingTable.Add(15, 7, "1/1000");
                        shutterMappingTable.Add(14, 8, "1/600");
                        shutterMappingTable.Add(13, 9, "1/425");
                        shutterMappingTable.Add(12, 10, "1/300");
                        shutterMappingTable.Add(11, 11, "1/215");
                        shutterMappingTable.Add(10, 12, "1/150");
                        shutterMappingTable.Add(9, 13, "1/120");
                        shutterMappingTable.Add(8, 14, "1/100");
                        shutterMappingTable.Add(7, 15, "1/75");
                        shutterMappingTable.Add(6, 16, "1/50");
                    }
                }
                else // NTSC
                {
                    shutterMappingTable.Add(21, 1, "1/10000");
                    shutterMappingTable.Add(20, 2, "1/6000");
                    shutterMappingTable.Add(19, 3, "1/4000");
                    shutterMappingTable.Add(18, 4, "1/3000");
                    shutterMappingTable.Add(17, 5, "1/2000");
                    shutterMappingTable.Add(16, 6, "1/1500");
                    shutterMappingTable.Add(15, 7, "1/1000");
                    shutterMappingTable.Add(14, 8, "1/725");
                    shutterMappingTable.Add(13, 9, "1/500");
                    shutterMappingTable.Add(12, 10, "1/350");
                    shutterMappingTable.Add(11, 11, "1/250");
                    shutterMappingTable.Add(10, 12, "1/180");
                    shutterMappingTable.Add(9, 13, "1/125");
                    shutterMappingTable.Add(8, 14, "1/100");
                    shutterMappingTable.Add(7, 15, "1/90");
                    shutterMappingTable.Add(6, 16, "1/60");
                    
                    if (camera.CamModel != "BD137P")
                    {
                        shutterMappingTable.Add(5, 17, "1/30");
                    }
                    if (camera.IsBD75onNSA)
                    {
                        shutterMappingTable = new MappingTable();

                        shutterMappingTable.Add(21, 1, "1/10000");
                        shutterMappingTable.Add(20, 2, "1/6000");
                        shutterMappingTable.Add(19, 3, "1/4000");
                        shutterMappingTable.Add(18, 4, "1/3000");
                        shutterMappingTable.Add(17, 5, "1/2000");
                        shutterMappingTable.Add(16, 6, "1/1500");
                        shutterMappingTable.Add(15, 7, "1/1000");
                        shutterMappingTable.Add(14, 8, "1/725");
                        shutterMappingTable.Add(13, 9, "1/500");
                        shutterMappingTable.Add(12, 10, "1/350");
                        shutterMappingTable.Add(11, 11, "1/250");
                        shutterMappingTable.Add(10, 12, "1/180");
                        shutterMappingTable.Add(9, 13, "1/125");
                        shutterMappingTable.Add(8, 14, "1/100");
                        shutterMappingTable.Add(7, 15, "1/90");
                        shutterMappingTable.Add(6, 16, "1/60");
                    }
                }

                // Count is 16 or 17 depending on the branches above. Example: PAL
                // "shutterpriority14" parses to 14, which is slider position 8 ("1/600").
                trackExposShutPriority.Maximum = shutterMappingTable.Count;

                #endregion

                #region Expos Iris Priority

                // The iris-priority and manual-iris sliders share this table, so a change here
                // affects both of them and both saved values.
                irisMappingTable = new MappingTable();

                irisMappingTable.Add(17, 1, "F1.6");
                irisMappingTable.Add(16, 2, "F2");
                irisMappingTable.Add(15, 3, "F2.4");
                irisMappingTable.Add(14, 4, "F2.8");
                irisMappingTable.Add(13, 5, "F3.4");
                irisMappingTable.Add(12, 6, "F4");
                irisMappingTable.Add(11, 7, "F4.8");
                irisMappingTable.Add(10, 8, "F5.6");
                irisMappingTable.Add(9, 9, "F6.8");
                irisMappingTable.Add(8, 10, "F8");
                irisMappingTable.Add(7, 11, "F9.6");
                irisMappingTable.Add(6, 12, "F11");
                irisMappingTable.Add(5, 13, "F14");
                irisMappingTable.Add(4, 14, "F16");
                irisMappingTable.Add(3, 15, "F19");
                irisMappingTable.Add(2, 16, "F22");
                irisMappingTable.Add(1, 17, "F28");

                // This variant shifts every camera value down by one, so the same camera value
                // means a different F-number: 16 reads as "F1.6" here but as "F2" in the table
                // above.
                if( camera.IsBD75onNSA )
                {
                    irisMappingTable = new MappingTable();

                    irisMappingTable.Add(16, 1, "F1.6");
                    irisMappingTable.Add(15, 2, "F2");
                    irisMappingTable.Add(14, 3, "F2.4");
                    irisMappingTable.Add(13, 4, "F2.8");
                    irisMappingTable.Add(12, 5, "F3.4");
                    irisMappingTable.Add(11, 6, "F4");
                    irisMappingTable.Add(10, 7, "F4.8");
                    irisMappingTable.Add(9, 8, "F5.6");
                    irisMappingTable.Add(8, 9, "F6.8");
                    irisMappingTable.Add(7, 10, "F8");
                    irisMappingTable.Add(6, 11, "F9.6");
                    irisMappingTable.Add(5, 12, "F11");
                    irisMappingTable.Add(4, 13, "F14");
                    irisMappingTable.Add(3, 14, "F16");
                    irisMappingTable.Add(2, 15, "F19");
                    irisMappingTable.Add(1, 16, "F22");
                }

                // Both iris sliders take the table size, 17 or 16, as their maximum, overriding
                // the designer's 6 and 16.
                trackExposIrisPriority.Maximum = trackExposManualIris.Maximum = irisMappingTable.Count;

                #endregion

                #region Expos Manual shutter

                // Built like shutterMappingTable but with later, broader replacements. In each TV
                // system the IsBD137Support3m check runs last, so when that flag is false its
                // 22-entry table replaces whatever was built before, the IsBD75onNSA table
                // included.
                manualShutterMappingTable = new MappingTable();

                if (options.TVSystem == Peldatro.AudioVideoFormats.TVSystem.PAL)
                {
                    manualShutterMappingTable.Add(21, 1, "1/10000");
                    manualShutterMappingTable.Add(20, 2, "1/6000");
                    manualShutterMappingTable.Add(19, 3, "1/3500");
                    manualShutterMappingTable.Add(18, 4, "1/2500");
                    manualShutterMappingTable.Add(17, 5, "1/1750");
                    manualShutterMappingTable.Add(16, 6, "1/1250");
                    manualShutterMappingTable.Add(15, 7, "1/1000");
                    manualShutterMappingTable.Add(14, 8, "1/600");
                    manualShutterMappingTable.Add(13, 9, "1/425");
                    manualShutterMappingTable.Add(12, 10, "1/300");
                    manualShutterMappingTable.Add(11, 11, "1/215");
                    manualShutterMappingTable.Add(10, 12, "1/150");
                    manualShutterMappingTable.Add(9, 13, "1/120");
                    manualShutterMappingTable.Add(8, 14, "1/100");
                    manualShutterMappingTable.Add(7, 15, "1/75");
                    manualShutterMappingTable.Add(6, 16, "1/50");

                    if (camera.CamModel != "BD137P")
                    {
                        manualShutterMappingTable.Add(5, 17, "1/25");
                    }

                    // The replacement renumbers the camera values to 1..22. A stored
                    // ManualPresetShutter of 16 then selects position 7 ("1/1000") here, but
                    // position 6 ("1/1250") in the default PAL table.
                    if (camera.IsBD75onNSA)
                    {
                        manualShutterMappingTable = new MappingTable();

                        manualShutterMappingTable.Add(22, 1, "1/10000");
                        manualShutterMappingTable.Add(21, 2, "1/6000");
                        manualShutterMappingTable.Add(20, 3, "1/3500");
                        manualShutterMappingTable.Add(19, 4, "1/2500");
                        manualShutterMappingTable.Add(18, 5, "1/1750");
                        manualShutterMappingTable.Add(17, 6, "1/1250");
                        manualShutterMappingTable.Add(16, 7, "1/1000");
                        manualShutterMappingTable.Add(15, 8, "1/600");
                        manualShutterMappingTable.Add(14, 9, "1/425");
                        manualShutterMappingTable.Add(13, 10, "1/300");
                        manualShutterMappingTable.Add(12, 11, "1/215");
                        manualShutterMappingTable.Add(11, 12, "1/150");
                        manualShutterMappingTable.Add(10, 13, "1/120");
                        manualShutterMappingTable.Add(9, 14, "1/100");
                        manualShutterMappingTable.Add(8, 15, "1/75");
                        manualShutterMappingTable.Add(7, 16, "1/50");

                        manualShutterMappingTable.Add(6, 17, "1/25");
                        manualShutterMappingTable.Add(5, 18, "1/12");
                        manualShutterMappingTable.Add(4, 19, "1/6");
                        manualShutterMappingTable.Add(3, 20, "1/3");
                        manualShutterMappingTable.Add(2, 21, "1/2");
                        manualShutterMappingTable.Add(1, 22, "1");
                    }
                    // Reads the video config straight from the camera rather than from options;
                    // the result must be a BDSeriesVideoOptions, or the cast throws.
                    if( !((BDSeriesVideoOptions)camera.GetVideoConfig()).IsBD137Support3m )
                    {
                        manualShutterMappingTable = new MappingTable();

                        manualShutterMappingTable.Add(22, 1, "1/10000");
                        manualShutterMappingTable.Add(21, 2, "1/6000");
                        manualShutterMappingTable.Add(20, 3, "1/3500");
                        manualShutterMappingTable.Add(19, 4, "1/2500");
                        manualShutterMappingTable.Add(18, 5, "1/1750");
                        manualShutterMappingTable.Add(17, 6, "1/1250");
                        manualShutterMappingTable.Add(16, 7, "1/1000");
                        manualShutterMappingTable.Add(15, 8, "1/600");
                        manualShutterMappingTable.Add(14, 9, "1/425");
                        manualShutterMappingTable.Add(13, 10, "1/300");
                        manualShutterMappingTable.Add(12, 11, "1/215");
                        manualShutterMappingTable.Add(11, 12, "1/150");
                        manualShutterMappingTable.Add(10, 13, "1/120");
                        manualShutterMappingTable.Add(9, 14, "1/100");
                        manualShutterMappingTable.Add(8, 15, "1/75");
                        manualShutterMappingTable.Add(7, 16, "1/50");

                        manualShutterMappingTable.Add(6, 17, "1/25");
                        manualShutterMappingTable.Add(5, 18, "1/12");
                        manualShutterMappingTable.Add(4, 19, "1/6");
                        manualShutterMappingTable.Add(3, 20, "1/3");
                        manualShutterMappingTable.Add(2, 21, "1/1.5");
                        manualShutterMappingTable.Add(1, 22, "1");
                    }
                }
                else // NTSC
                {
                    manualShutterMappingTable.Add(21, 1, "1/10000");
                    manualShutterMappingTable.Add(20, 2, "1/6000");
                    manualShutterMappingTable.Add(19, 3, "1/4000");
                    manualShutterMappingTable.Add(18, 4, "1/3000");
                    manualShutterMappingTable.Add(17, 5, "1/2000");
                    manualShutterMappingTable.Add(16, 6, "1/1500");
                    manualShutterMappingTable.Add(15, 7, "1/1000");
                    manualShutterMappingTable.Add(14, 8, "1/725");
                    manualShutterMappingTable.Add(13, 9, "1/500");
                    manualShutterMappingTable.Add(12, 10, "1/350");
                    manualShutterMappingTable.Add(11, 11, "1/250");
                    manualShutterMappingTable.Add(10, 12, "1/180");
                    manualShutterMappingTable.Add(9, 13, "1/125");
                    manualShutterMappingTable.Add(8, 14, "1/100");
                    manualShutterMappingTable.Add(7, 15, "1/90");
                    manualShutterMappingTable.Add(6, 16, "1/60");
                    
                    if (camera.CamModel != "BD137P")
                    {
                        manualShutterMappingTable.Add(5, 17, "1/30");
                    }

                    if (camera.IsBD75onNSA)
                    {
                        manualShutterMappingTable = new MappingTable();

                        manualShutterMappingTable.Add(22, 1, "1/10000");
                        manualShutterMappingTable.Add(21, 2, "1/6000");
                        manualShutterMappingTable.Add(20, 3, "1/4000");
                        manualShutterMappingTable.Add(19, 4, "1/3000");
                        manualShutterMappingTable.Add(18, 5, "1/2000");
                        manualShutterMappingTable.Add(17, 6, "1/1500");
                        manualShutterMappingTable.Add(16, 7, "1/1000");
                        manualShutterMappingTable.Add(15, 8, "1/725");
                        manualShutterMappingTable.Add(14, 9, "1/500");
                        manualShutterMappingTable.Add(13, 10, "1/350");
                        manualShutterMappingTable.Add(12, 11, "1/250");
                        manualShutterMappingTable.Add(11, 12, "1/180");
                        manualShutterMappingTable.Add(10, 13, "1/125");
                        manualShutterMappingTable.Add(9, 14, "1/100");
                        manualShutterMappingTable.Add(8, 15, "1/90");
                        manualShutterMappingTable.Add(7, 16, "1/60");
                        manualShutterMappingTable.Add(6, 17, "1/30");
                        manualShutterMappingTable.Add(5, 18, "1/15");
                        manualShutterMappingTable.Add(4, 19, "1/7");
                        manualShutterMappingTable.Add(3, 20, "1/3");
                        manualShutterMappingTable.Add(2, 21, "1/2");
                        manualShutterMappingTable.Add(1, 22, "1");
                    }

                    if (!((BDSeriesVideoOptions)camera.GetVideoConfig()).IsBD137Support3m)
                    {
                        manualShutterMappingTable = new MappingTable();

                        manualShutterMappingTable.Add(22, 1, "1/10000");
                        manualShutterMappingTable.Add(21, 2, "1/6000");
                        manualShutterMappingTable.Add(20, 3, "1/4000");
                        manualShutterMappingTable.Add(19, 4, "1/3000");
                        manualShutterMappingTable.Add(18, 5, "1/2000");
                        manualShutterMappingTable.Add(17, 6, "1/1500");
                        manualShutterMappingTable.Add(16, 7, "1/1000");
                        manualShutterMappingTable.Add(15, 8, "1/725");
                        manualShutterMappingTable.Add(14, 9, "1/500");
                        manualShutterMappingTable.Add(13, 10, "1/350");
                        manualShutterMappingTable.Add(12, 11, "1/250");
                        manualShutterMappingTable.Add(11, 12, "1/180");
                        manualShutterMappingTable.Add(10, 13, "1/125");
                        manualShutterMappingTable.Add(9, 14, "1/100");
                        manualShutterMappingTable.Add(8, 15, "1/90");
                        manualShutterMappingTable.Add(7, 16, "1/60");
                        manualShutterMappingTable.Add(6, 17, "1/30");
                        manualShutterMappingTable.Add(5, 18, "1/15");
                        manualShutterMappingTable.Add(4, 19, "1/8");
                        manualShutterMappingTable.Add(3, 20, "1/4");
                        manualShutterMappingTable.Add(2, 21, "1/2");
                        manualShutterMappingTable.Add(1, 22, "1");
                    }
                }

                // Sets the slider range to the table that survived the replacements: 16, 17 or 22
                // entries.
                trackExposManualShut.Maximum = manualShutterMappingTable.Count;

                #endregion

                #endregion

                // Runs after every table exists, because it positions sliders using the tables'
                // Count, and before the option values are applied so they override these defaults.
                SetDefaults();

                // Runs after SetDefaults has reset the audio control, so the formats and bitrate
                // from options replace the audio defaults.
                audioSettings1.LoadAudioFormats(options.AvailibleAudioCodecs, options.AudioFormat, options.AudioBitrate);

                #region Fill trackBars values

                // Any failed lookup, or a value outside a slider's range, stops the remaining
                // assignments in this block and silently keeps the defaults set by SetDefaults for
                // them.
                try
                {
                    trackExposAutoMaxShutGain.Value = (int)autoMaxShutGainMappingTable.GetInValueByExtValue(options.MaxShutterGain);
                    trackExposManualShut.Value = (int)manualShutterMappingTable.GetInValueByExtValue(options.ManualPresetShutter);
                    trackExposManualIris.Value = (int)irisMappingTable.GetInValueByExtValue(options.ManualPresetIris);
                    // Manual gain has no mapping table; the stored number becomes the slider
                    // position as is, within the designer range 1..15.
                    trackExposManualGain.Value = options.ManualPresetAGCGain;
                }
                catch
                {
                }

                #endregion

                //HACK элементы feature не работают на BD75 firmware
                if( camera.IsBD75onNSA )
                {
                    rbExposPIris.Enabled = false;
                }

                #region Select radiobuttons and fill labels

                // The exposure string carries both the mode and, for the priority and P-Iris
                // modes, a camera value as a numeric suffix, for example "irispriority10". The
                // modes are recognized by their prefix.
                string exposure = options.Exposure.ToLower();
                switch (exposure)
                {
                    case "auto":
                        {
                            rbExposAuto.Checked = true;

                            break;
                        }

                    default:
                        // The 5-character prefix is "piris". If the suffix does not parse as an
                        // integer, the radio button is still selected but the slider keeps its
                        // default position.
                        if (exposure.Substring(0, 5) == "piris")
                        {
                            rbExposPIris.Checked = true;

                            int PIris = 0;
                            if (Int32.TryParse(exposure.Substring(5), out PIris))
                            {
                                trackExposPIris.Value = (int)pIrisMappingTable.GetInValueByExtValue(PIris);
                                trackExposPIris.Enabled = true;
                            }

                            break;
                        }

                        // Manual preset has no suffix; its shutter, iris and gain come from the
                        // separate ManualPreset fields loaded above.
                        if (exposure.Substring(0, 12) == "manualpreset")
                        {
                            rbExposManual.Checked = true;

                            trackExposManualShut.Enabled = trackExposManualIris.Enabled = trackExposManualGain.Enabled = true;

                            break;
                        }

                        if (exposure.Substring(0, 12) == "irispriority")
                        {
                            rbExposIrisPriority.Checked = true;

                            int irisPriority = 0;
                            if (Int32.TryParse(exposure.Substring(12), out irisPriority))
                            {
                                trackExposIrisPriority.Value = (int)irisMappingTable.GetInValueByExtValue(irisPriority);
                                trackExposIrisPriority.Enabled = true;
                            }

                            break;
                        }

                        // Example: "shutterpriority6" has a 15-character prefix and the suffix
                        // "6", which is slider position 16 ("1/50" for PAL, "1/60" for NTSC).
                        if (exposure.Substring(0, 15) == "shutterpriority")
                        {
                            rbExposShutPriority.Checked = true;

                            int shutterPriority = 0;
                            if (Int32.TryParse(exposure.Substring(15), out shutterPriority))
                            {
                                trackExposShutPriority.Value = (int)shutterMappingTable.GetInValueByExtValue(shutterPriority);
                                trackExposShutPriority.Enabled = true;
                            }

                            break;
                        }
                        break;
                }

                // The gains are applied whatever the white-balance mode is, and must lie within
                // the slider range set in the constructor, 0..127 or 0..255.
                trackRedGain.Value = (int)options.WBRedGain;
                trackBlueGain.Value = (int)options.WBBlueGain;

                // Lower-casing lets "ATW", the form btOk_Click writes, match the "atw" case when
                // the options are loaded again.
                string whiteBalance = options.WhiteBalance.ToLower();
                switch (whiteBalance)
                {
                    case "auto":
                        rbWhiteBalAuto.Checked = true;
                        break;

                    case "fixed_indoor":
                        rbWhiteBalIndoor.Checked = true;
                        break;

                    case "fixed_outdoor":
                        rbWhiteBalOutdoor.Checked = true;
                        break;

                    case "atw":
                        rbWhiteBalATW.Checked = true;
                        break;

                    default:
                        // Any value that starts with "manual" selects manual mode and unlocks both
                        // gain sliders; other unknown values leave the auto choice from
                        // SetDefaults in place.
                        if (whiteBalance.Substring(0, 6) == "manual")
                        {
                            rbWhiteBalManual.Checked = true;
                            trackRedGain.Enabled = trackBlueGain.Enabled = true;
                        }
                        break;
                }

                #endregion

                #region Init value of Advanced settings

                // Item order defines the index meaning shared with btOk_Click: 0 is off and 1 is
                // on.
                cbFunctionWDR.Items.Add(Messages.Off);
                cbFunctionWDR.Items.Add(Messages.On);

                // An unrecognized WDR value disables the combo box, so btOk_Click skips it and the
                // stored value stays as it was.
                switch (options.FunctionWDR.ToLower())
                {
                    case "off":
                        cbFunctionWDR.SelectedIndex = 0;
                        break;
                    case "on":
                        cbFunctionWDR.SelectedIndex = 1;
                        break;
                    default:
                        cbFunctionWDR.Enabled = false;
                        break;
                }

                cbFunction2DNR.Items.Add(Messages.Off);
                cbFunction2DNR.Items.Add(Messages.On);
                // The combo box was empty when SetDefaults ran, so this is the assignment that
                // first selects an item.
                cbFunction2DNR.SelectedIndex = options.TwoDNR ? 1 : 0;

                // Indexes 0, 1 and 2 stand for auto, on and off; the switch below and the one in
                // btOk_Click rely on this order.
                cbFunctionICR.Items.Add(Messages.Auto);
                cbFunctionICR.Items.Add(Messages.On);
                cbFunctionICR.Items.Add(Messages.Off);

                // A null or empty ICR value disables the combo box and skips selection, and
                // btOk_Click then leaves FunctionICR unchanged.
                cbFunctionICR.Enabled = !string.IsNullOrEmpty(options.FunctionICR);
                if (cbFunctionICR.Enabled)
                {
                    switch (options.FunctionICR.ToLower())
                    {
                        case "auto":
                            cbFunctionICR.SelectedIndex = 0;
                            break;
                        case "on":
                            cbFunctionICR.SelectedIndex = 1;
                            break;
                        case "off":
                            cbFunctionICR.SelectedIndex = 2;
                            break;
                        default:
                            cbFunctionICR.Enabled = false;
                            break;
                    }
                }

                checkBoxBLC.Checked = options.BLC;

                // StreamDisplayState is a bit set; the stream-display group is usable only when
                // the Enable bit is present.
                if(((int)camera.SpecialParams.StreamDisplayState & (int)VideoSource.VideoStreamDisplayState.Enable) != (int)VideoSource.VideoStreamDisplayState.Enable)
                {
                    gbVideoStreamSettings.Enabled = false;
                }

                #endregion

                // The Stretch bit picks the always-display button; without it the not-display
                // button is chosen, whatever the other bits hold.
                if( ((int)camera.SpecialParams.StreamDisplayState & (int)VideoSource.VideoStreamDisplayState.Stretch) == (int)VideoSource.VideoStreamDisplayState.Stretch )
                {
                    rbVideoAlwaysDisplay.Checked = true;
                }
                else
                {
                    rbVideoNotDisplay.Checked = true;
                }

                // The scale group is enabled only when the ImageCropSupported bit is set; the Crop
                // bit then decides between crop and field.
                gbScaleSettings.Enabled = ((int)camera.SpecialParams.IsImageCropEnabled & (int)VideoSource.ImageCrop.ImageCropSupported) == (int)VideoSource.ImageCrop.ImageCropSupported;

                if (((int)camera.SpecialParams.IsImageCropEnabled & (int)VideoSource.ImageCrop.Crop) == (int)VideoSource.ImageCrop.Crop)
                {
                    rbCrop.Checked = true;
                }
                else
                {
                    rbField.Checked = true;
                }

                #region Profiles
                // These settings have to be in place before DrawProfileSettings, which receives
                // the available profiles and the current one.
                profileSettings1.MaxActiveProfileCount = camera.MaxActiveProfileCount;
                profileSettings1.NeedPriviosProfileActivate = true;
                profileSettings1.DrawProfileSettings(camera.AvailableProfiles, camera.CurrentProfile);
                profileSettings1.AvailableProfileChanged += new AvailableProfileChanged(profileSettings1_AvailableProfileChanged);
                #endregion

                #region Video format and Transport protocol
                // HTTP cannot be chosen by the user; the button only shows that RTSP is off. If
                // TransportProtocolType is neither UDP nor TCP while RTSP is enabled, no transport
                // button ends up checked.
                rbHttp.Enabled = false;
                if (options.RtspEnabled)
                {
                    rbRtspUdp.Checked = options.TransportProtocolType == VideoSource.NET_PROTOCOL_TYPE.UDP;
                    rbRtspTcp.Checked = options.TransportProtocolType == VideoSource.NET_PROTOCOL_TYPE.TCP;
                    rbHttp.Checked = false;
                }
                else
                {
                    rbHttp.Checked = true;
                    rbRtspUdp.Checked = rbRtspTcp.Checked = false;
                }
                #endregion

                isInitMode = false;
            }
        }

        /// <summary>
        /// Passes the profile list edited in profileSettings1 and the kind of change to the camera.
        /// A true result means the available resolutions changed, and the user is warned.
        /// </summary>
        void profileSettings1_AvailableProfileChanged(object sender, AvailableProfileOperation operation)
        {
            if (camera.UpdateAvailableResolutions(profileSettings1.NewAvailableProfiles, operation))
            {
                System.Windows.Forms.MessageBox.Show(Messages.UpdateAvailableResolutions, Messages.Warning,
                     System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Copies control state into options and the camera, then closes the dialog with OK. Any
        /// exception is published and DialogResult is not set, so the dialog stays open. Edits
        /// already applied before the failing line remain in options.
        /// </summary>
        private void btOk_Click(object sender, EventArgs e)
        {
            try
            {
                // The max-gain slider is disabled in manual exposure mode by
                // rbExposuse_CheckedChanged, so MaxShutterGain keeps its old value in that mode.
                if (trackExposAutoMaxShutGain.Enabled) options.MaxShutterGain = (int)autoMaxShutGainMappingTable.GetExtValueByInValue(trackExposAutoMaxShutGain.Value);

                // Only the checked mode is written, in the same text form that VideoSetForm_Load
                // parses. If no exposure button is checked, Exposure keeps its previous value.
                if (rbExposAuto.Checked)
                {
                    options.Exposure = "auto";
                }
                else
                    if (rbExposShutPriority.Checked)
                {
                    // Example: PAL slider position 8 writes "shutterpriority14", which the Load
                    // handler turns back into position 8.
                    options.Exposure = string.Format("shutterpriority{0}", shutterMappingTable.GetExtValueByInValue(trackExposShutPriority.Value));
                }
                else
                    if (rbExposPIris.Checked)
                {
                    options.Exposure = string.Format("piris{0}", pIrisMappingTable.GetExtValueByInValue(trackExposPIris.Value));
                }
                else
                    if (rbExposIrisPriority.Checked)
                {
                    options.Exposure = string.Format("irispriority{0}", irisMappingTable.GetExtValueByInValue(trackExposIrisPriority.Value));
                }
                else if (rbExposManual.Checked)
                {
                    // Only manual mode stores the preset shutter, iris and gain; the other modes
                    // leave the stored presets untouched.
                    options.Exposure = "manualpreset";
                    options.ManualPresetShutter = (int)manualShutterMappingTable.GetExtValueByInValue(trackExposManualShut.Value);
                    options.ManualPresetIris = (int)irisMappingTable.GetExtValueByInValue(trackExposManualIris.Value);
                    options.ManualPresetAGCGain = trackExposManualGain.Value;
                }

                // The gains are stored only in manual mode, and only while their sliders are
                // enabled by rbWhiteBalans_Click.
                if (rbWhiteBalAuto.Checked)
                    options.WhiteBalance = "auto";
                else if (rbWhiteBalIndoor.Checked)
                    options.WhiteBalance = "fixed_indoor";
                else if (rbWhiteBalOutdoor.Checked)
                    options.WhiteBalance = "fixed_outdoor";
                else if (rbWhiteBalATW.Checked)
                    options.WhiteBalance = "ATW";
                else if (rbWhiteBalManual.Checked)
                {
                    options.WhiteBalance = "manual";
                    if(trackBlueGain.Enabled)
                    {
                        options.WBBlueGain = (byte)trackBlueGain.Value;
                    }
                    if(trackRedGain.Enabled)
                    {
                        options.WBRedGain = (byte)trackRedGain.Value;
                    }
                }

                // The audio values are always copied, whatever the audio control currently holds.
                options.AudioFormat = audioSettings1.GetAudioAudioFormat();
                options.AudioBitrate = audioSettings1.GetAudioBitrate();

                // Only indexes 0 and 1 exist, matching the items added in Load; a disabled box
                // leaves FunctionWDR untouched.
                if (cbFunctionWDR.Enabled)
                {
                    switch (cbFunctionWDR.SelectedIndex)
                    {
                        case 0:
                            options.FunctionWDR = "off";
                            break;
                        case 1:
                            options.FunctionWDR = "on";
                            break;
                    }
                }

                // Always written; an empty or unselected box (index -1) counts as off.
                options.TwoDNR = cbFunction2DNR.SelectedIndex == 1;

                #region Advanced settings

                // The index mapping must stay in step with the item order and the load switch in
                // VideoSetForm_Load.
                if (cbFunctionICR.Enabled)
                {
                    switch (cbFunctionICR.SelectedIndex)
                    {
                        case 0:
                            options.FunctionICR = "auto";
                            break;
                        case 1:
                            options.FunctionICR = "on";
                            break;
                        case 2:
                            options.FunctionICR = "off";
                            break;
                    }
                }

                options.BLC = checkBoxBLC.Checked;
                // Assigns a single flag value, which replaces the whole bit set that Load tested.
                camera.SpecialParams.StreamDisplayState = rbVideoNotDisplay.Checked ? VideoSource.VideoStreamDisplayState.Resize : VideoSource.VideoStreamDisplayState.Stretch;
                camera.SpecialParams.IsImageCropEnabled = rbCrop.Checked ? VideoSource.ImageCrop.Crop : VideoSource.ImageCrop.Field;

                #endregion

                #region Video format and Transport protocol
                // With neither RTSP button checked RTSP turns off, and TransportProtocolType keeps
                // its old value.
                options.RtspEnabled = rbRtspUdp.Checked || rbRtspTcp.Checked;
                if (options.RtspEnabled)
                {
                    options.TransportProtocolType = rbRtspTcp.Checked ? VideoSource.NET_PROTOCOL_TYPE.TCP : VideoSource.NET_PROTOCOL_TYPE.UDP;
                }
                #endregion

                #region Profiles
                // The profile control's new lists replace the camera's lists wholesale, even when
                // the user made no profile changes.
                camera.CurrentProfile = profileSettings1.NewCurrentProfile;
                camera.AvailableProfiles = profileSettings1.NewAvailableProfiles;
                #endregion

                // Flags the camera so that it reconnects, which is how the changed settings take
                // effect.
                camera.NeedReconnect = true;

                // Setting DialogResult on a modal form closes it, and the caller sees OK.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // The error is only reported through the exception manager; no message box is
                // shown here.
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Resets audio and the image controls to fixed starting values; it needs every mapping
        /// table built first, since it uses their Count.
        /// </summary>
        private void SetDefaults()
        {
            audioSettings1.SetDefaultAudioSettings();
            // The manual-shutter slider set here is overwritten two lines below, so only the
            // max-gain slider keeps 9 ("24dB").
            trackExposAutoMaxShutGain.Value = trackExposManualShut.Value = 9;
            // This selects the next-to-last entry: position 16 ("1/50" in PAL) when the table has
            // 17 entries, or position 15 when it has 16.
            trackExposShutPriority.Value = shutterMappingTable.Count - 1;
            trackExposManualShut.Value = manualShutterMappingTable.Count - 1;
            // Count - 5 is position 12 ("F11") in the 17-entry iris table, or position 11 ("F9.6")
            // in the 16-entry one.
            trackExposIrisPriority.Value = trackExposManualIris.Value = irisMappingTable.Count - 5;
            // Position 3 is "F6.8" in the P-Iris table.
            trackExposPIris.Value = 3;
            trackRedGain.Value = 57;
            trackBlueGain.Value = 54;

            rbWhiteBalAuto.Checked = true;
            rbExposAuto.Checked = true;

            checkBoxBLC.Checked = false;

            // When called from Load these boxes have no items yet, so SelectedIndex is -1 and
            // these lines make no change.
            if (cbFunction2DNR.SelectedIndex != -1) cbFunction2DNR.SelectedIndex = 0;
            if (cbFunctionICR.SelectedIndex != -1) cbFunctionICR.SelectedIndex = 0;
        }

        /// <summary>
        /// Wired to the Click event of all five exposure radio buttons, so it runs on user clicks.
        /// It enables only the sliders that the chosen mode saves in btOk_Click and disables the
        /// rest.
        /// </summary>
        private void rbExposuse_CheckedChanged(object sender, EventArgs e)
        {
            // Max shutter gain stays enabled in every automatic mode, alone or together with that
            // mode's slider, as the branches below show.
            if (rbExposAuto.Checked)
            {
                trackExposAutoMaxShutGain.Enabled = true;
                trackExposShutPriority.Enabled = trackExposIrisPriority.Enabled = trackExposManualShut.Enabled = trackExposManualIris.Enabled = trackExposManualGain.Enabled = trackExposPIris.Enabled = false;
            }
            else if (rbExposShutPriority.Checked)
            {
                trackExposShutPriority.Enabled = trackExposAutoMaxShutGain.Enabled = true;
                trackExposIrisPriority.Enabled = trackExposManualShut.Enabled = trackExposManualIris.Enabled = trackExposManualGain.Enabled = trackExposPIris.Enabled= false;
            }
            else if (rbExposPIris.Checked)
            {
                trackExposPIris.Enabled = trackExposAutoMaxShutGain.Enabled = true;
                trackExposShutPriority.Enabled = trackExposManualShut.Enabled = trackExposManualIris.Enabled = trackExposManualGain.Enabled = trackExposIrisPriority.Enabled = false;
            }
            else if (rbExposIrisPriority.Checked)
            {
                trackExposIrisPriority.Enabled = trackExposAutoMaxShutGain.Enabled = true;
                trackExposShutPriority.Enabled = trackExposManualShut.Enabled = trackExposManualIris.Enabled = trackExposManualGain.Enabled = trackExposPIris.Enabled= false;
            }
            else if (rbExposManual.Checked)
            {
                // Manual mode is the only one that disables the max-gain slider and uses the three
                // preset sliders.
                trackExposManualShut.Enabled = trackExposManualIris.Enabled = trackExposManualGain.Enabled = true;
                trackExposAutoMaxShutGain.Enabled = trackExposShutPriority.Enabled = trackExposIrisPriority.Enabled = trackExposPIris.Enabled= false;
            }
            else
            {
                // Reached when no exposure button is checked; every slider is then locked.
                trackExposAutoMaxShutGain.Enabled = trackExposShutPriority.Enabled = trackExposIrisPriority.Enabled = trackExposManualShut.Enabled = trackExposManualIris.Enabled = trackExposManualGain.Enabled = trackExposPIris.Enabled = false;
            }
        }

        /// <summary>
        /// Shared Click handler of the auto, ATW and manual buttons. The gain sliders unlock only
        /// for manual mode, which is the only mode in which btOk_Click saves the gains.
        /// </summary>
        private void rbWhiteBalans_Click(object sender, EventArgs e)
        {
            trackBlueGain.Enabled = trackRedGain.Enabled = rbWhiteBalManual.Checked;
        }

        /// <summary>
        /// Converts the slider position to its F-number caption. Before Load builds the table, or
        /// for a position the table lacks, the lookup throws and the caption falls back to "??".
        /// </summary>
        private void trackExposIrisPriority_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                lblExposIrisPriority.Text = irisMappingTable.GetRepresentation(trackExposIrisPriority.Value);
            }
            catch
            {
                lblExposIrisPriority.Text = "??";
            }
        }

        /// <summary>
        /// Same captioning for the P-Iris slider. Example: position 1 shows "F4.8".
        /// </summary>
        private void trackExposPIris_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                lblExposPIris.Text = pIrisMappingTable.GetRepresentation(trackExposPIris.Value);
            }
            catch
            {
                lblExposPIris.Text = "??";
            }
        }

        /// <summary>
        /// Captions the slider that raised the event. Example: NTSC position 10 shows "1/350".
        /// </summary>
        private void trackExposShutPriority_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                lblExposShutPriority.Text = shutterMappingTable.GetRepresentation(((TrackBar)sender).Value);
            }
            catch
            {
                lblExposShutPriority.Text = "??";
            }
        }

        private void trackExposAutoMaxShutGain_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                lblExposAutoMaxShutGain.Text = autoMaxShutGainMappingTable.GetRepresentation(((TrackBar)sender).Value);
            }
            catch
            {
                lblExposAutoMaxShutGain.Text = "??";
            }
        }

        private void trackExposManualShut_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                lblExposManualShut.Text = manualShutterMappingTable.GetRepresentation(((TrackBar)sender).Value);
            }
            catch
            {
                lblExposManualShut.Text = "??";
            }
        }

        private void trackExposManualIris_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                lblExposManualIris.Text = irisMappingTable.GetRepresentation(((TrackBar)sender).Value);
            }
            catch
            {
                lblExposManualIris.Text = "??";
            }
        }

        /// <summary>
        /// Manual gain has no table, so the caption is the raw position, 1..15.
        /// </summary>
        private void trackExposManualGain_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                lblExposManualGain.Text = ((TrackBar)sender).Value.ToString();
            }
            catch
            {
                lblExposManualGain.Text = "??";
            }
        }

        /// <summary>
        /// Wired only to the red-gain slider and captions it with the raw value.
        /// </summary>
        private void trackWhiteBalManual_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                lbRGainVal.Text = ((TrackBar)sender).Value.ToString();
            }
            catch
            {
                lbRGainVal.Text = "??";
            }

        }


        /// <summary>
        /// Captions the blue-gain slider with its raw value, 0..127 or 0..255 depending on the
        /// range set in the constructor.
        /// </summary>
        private void trackBlueGain_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                lbBGainVal.Text = ((TrackBar)sender).Value.ToString();
            }
            catch
            {
                lbBGainVal.Text = "??";
            }
        }
        #endregion
    }
}
