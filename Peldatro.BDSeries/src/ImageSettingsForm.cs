/*
 * Shows trackbars for brightness, sharpness, contrast, color level, exposure compensation and hue
 * of a connected camera, and sends changes to the camera while the form is open. On load it reads
 * the camera's image options into three separate copies. It then fills per-model mapping tables
 * that translate between camera values and trackbar positions, and positions the trackbars from
 * the values read. Each trackbar move writes a mapped value into the working copy on the UI
 * thread. A 100 ms System.Timers.Timer on a pool thread sends that copy to the camera once no user
 * move has happened for a second, and records what it sent. An AutoResetEvent lets the closing
 * handler wait for a send in progress, restore the opening values on Cancel, and ask the camera to
 * save its options.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

using System.Timers;

using Peldatro.Camera;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.BDSeries
{
  /// <summary>
  /// The form reads state only inside Load and only when the camera is present and connected.
  /// Otherwise the settings copies stay null and the timer is never started.
  /// </summary>
  public class ImageSettingsForm : Form
  {
    /// <summary>
    /// While this is true, trackbar changes made by code still rewrite the working copy through
    /// trackBar_ValueChanged, but they don't stamp lastChangeTime. They therefore don't hold back
    /// the timer's next send. It is set while Load resets the ranges and while the defaults handler
    /// moves the sliders.
    /// </summary>
    private bool isInitMode;

    /// <summary>
    /// Assigned by a direct cast in the constructor. Passing any IAMCamera that is not a Camera
    /// throws InvalidCastException there, and a null argument leaves this field null.
    /// </summary>
    private Camera camera; // поскольку нужно, чтобы интерфейс работал с дочерным классом

    /// <summary>
    /// Each table pairs a camera value (first Add argument) with a trackbar position (second) and
    /// optional label text. trackBar_ValueChanged maps positions to camera values. Load and the
    /// defaults handler map camera values back to positions. Load fills the tables per model, so
    /// every slider's Minimum and Maximum must match its table.
    /// </summary>
    private MappingTable brightnesMappingTable;
    private MappingTable sharpnessMappingTable;
    private MappingTable contrastMappingTable;
    /// <summary>
    /// Despite its name, this table drives the saturation slider, which reads and writes the
    /// ColorLevel option, not a separate saturation value.
    /// </summary>
    private MappingTable saturationMappingTable;
    private MappingTable hueMappingTable;

    /// <summary>
    /// Stamped with the current time on each user move and read by the timer for its one-second
    /// quiet check. MinValue lets the very first tick pass that check at once.
    /// </summary>
    DateTime lastChangeTime = DateTime.MinValue;

    /// <summary>
    /// With no SynchronizingObject set, Elapsed runs on a thread-pool thread, not on the UI thread.
    /// Load attaches the 100 ms interval and the handler only at the end of a successful read.
    /// </summary>
    System.Timers.Timer updateImageSettingsTimer = new System.Timers.Timer();

    // занят ли сейчас процесс установки настроек изображения
    AutoResetEvent setImageOccupied = new AutoResetEvent( true );

    // храним настройки изображения перед открытием формы, чтобы вернуть их при закрытии формы
    // по нажатию кнопки cancel
    BDSeriesImageOptions initImageSettings;

    // храним настройки изображения перед установлением и после него (после нажатия trackbar)
    // они могут отличаться, если настройка не поддерживается (например для контрастности)
    BDSeriesImageOptions beforeImageSettings;
    /// <summary>
    /// beforeImageSettings is the working copy that the trackbars edit. afterImageSettings changes
    /// only in the timer, which copies the six slider values into it just before sending. It
    /// therefore holds what the timer last sent, and FormClosing compares it against the opening
    /// snapshot on Cancel.
    /// </summary>
    BDSeriesImageOptions afterImageSettings;

    #region -------------------- Конструктор --------------------------
    /// <summary>
    /// Builds the controls and sets the icon only. Nothing is read from the camera until the Load
    /// event.
    /// </summary>
    public ImageSettingsForm( Peldatro.Camera.IAMCamera cam )
    {
      InitializeComponent();
      this.Icon = OEMResources.Items.FormIcon;
      this.camera = (Camera) cam;


    }
    #endregion ================= Конструктор ==========================

    #region -------------------- Обработчики событий формы --------------------------
    /// <summary>
    /// Runs in this order: read options, clone them, pick mapping tables and ranges by model,
    /// position the sliders, then start the timer. If no camera is present or it is not connected,
    /// the form opens with the designer's ranges, null settings and no timer.
    /// </summary>
    private void ImageSettingsForm_Load( Object sender, EventArgs e )
    {
      // хватает IAMCamera, тк методы интерфейса, нужные форме не перегружаются в дочернем классе
      if( camera != null && camera.status == VideoSource.ConStatus.Connected )
      {
        // If the read fails, the form is closed and the failure is rethrown, wrapped with the
        // camera's connection string.
        try
        {
          beforeImageSettings = (BDSeriesImageOptions) camera.GetImageOptions();
        }
        catch( Exception ex )
        {
          Close();
          throw new CameraParamsReceptionException( camera.conString, "ImageSettings", ex, "" );
        }

        // Запоминаем начальные настройки
        if( beforeImageSettings != null )
        {
          // Three independent clones: the Cancel snapshot, the last-sent copy and the working
          // copy. The working copy is then replaced by its own clone, so it is no longer the
          // object that GetImageOptions returned.
          initImageSettings = (BDSeriesImageOptions) beforeImageSettings.Clone();
          afterImageSettings = (BDSeriesImageOptions) beforeImageSettings.Clone();
          beforeImageSettings = (BDSeriesImageOptions) beforeImageSettings.Clone();

          // The ranges below are changed while isInitMode is true, so any value change they cause
          // does not count as a user move.
          isInitMode = true;
          this.brightnesMappingTable = new MappingTable();
          this.sharpnessMappingTable = new MappingTable();
          this.contrastMappingTable = new MappingTable();
          this.saturationMappingTable = new MappingTable();
          this.hueMappingTable = new MappingTable();
          // The model string selects every mapping table below, so a blank model is filled in from
          // the camera before the branches run.
          if( camera.CamModel.Trim().Length == 0 )
            camera.FillCamInfo();
          // The length check keeps Substring from throwing on names shorter than six characters;
          // such names fall through to the later branches. In this branch every slider has 11
          // positions. For example, a camera brightness of 25 maps to position 6, and position 10
          // maps back to 50.
          if( camera.CamModel.Length >= 6 && camera.CamModel.Substring( 0, 6 ) == "BD3070" )//BD3070
          {
            this.brightnesMappingTable.Add( 0, 1 );
            this.brightnesMappingTable.Add( 5, 2 );
            this.brightnesMappingTable.Add( 10, 3 );
            this.brightnesMappingTable.Add( 15, 4 );
            this.brightnesMappingTable.Add( 20, 5 );
            this.brightnesMappingTable.Add( 25, 6 );
            this.brightnesMappingTable.Add( 30, 7 );
            this.brightnesMappingTable.Add( 35, 8 );
            this.brightnesMappingTable.Add( 40, 9 );
            this.brightnesMappingTable.Add( 50, 10 );
            this.brightnesMappingTable.Add( 60, 11 );
            this.trackBrightness.Minimum = 1;
            this.trackBrightness.Maximum = 11;

            // Sharpness, contrast, saturation and hue in this branch all share the same 11-entry
            // ladder: position 6 pairs with camera value 128, and position 11 with 250.
            this.sharpnessMappingTable.Add( 0, 1 );
            this.sharpnessMappingTable.Add( 25, 2 );
            this.sharpnessMappingTable.Add( 50, 3 );
            this.sharpnessMappingTable.Add( 75, 4 );
            this.sharpnessMappingTable.Add( 100, 5 );
            this.sharpnessMappingTable.Add( 128, 6 );
            this.sharpnessMappingTable.Add( 150, 7 );
            this.sharpnessMappingTable.Add( 175, 8 );
            this.sharpnessMappingTable.Add( 200, 9 );
            this.sharpnessMappingTable.Add( 225, 10 );
            this.sharpnessMappingTable.Add( 250, 11 );
            this.trackSharpness.Minimum = 1;
            this.trackSharpness.Maximum = 11;

            this.contrastMappingTable.Add( 0, 1 );
            this.contrastMappingTable.Add( 25, 2 );
            this.contrastMappingTable.Add( 50, 3 );
            this.contrastMappingTable.Add( 75, 4 );
            this.contrastMappingTable.Add( 100, 5 );
            this.contrastMappingTable.Add( 128, 6 );
            this.contrastMappingTable.Add( 150, 7 );
            this.contrastMappingTable.Add( 175, 8 );
            this.contrastMappingTable.Add( 200, 9 );
            this.contrastMappingTable.Add( 225, 10 );
            this.contrastMappingTable.Add( 250, 11 );
            this.trackContrast.Minimum = 1;
            this.trackContrast.Maximum = 11;

            this.saturationMappingTable.Add( 0, 1 );
            this.saturationMappingTable.Add( 25, 2 );
            this.saturationMappingTable.Add( 50, 3 );
            this.saturationMappingTable.Add( 75, 4 );
            this.saturationMappingTable.Add( 100, 5 );
            this.saturationMappingTable.Add( 128, 6 );
            this.saturationMappingTable.Add( 150, 7 );
            this.saturationMappingTable.Add( 175, 8 );
            this.saturationMappingTable.Add( 200, 9 );
            this.saturationMappingTable.Add( 225, 10 );
            this.saturationMappingTable.Add( 250, 11 );
            this.trackSaturation.Minimum = 1;
            this.trackSaturation.Maximum = 11;

            this.hueMappingTable.Add( 0, 1 );
            this.hueMappingTable.Add( 25, 2 );
            this.hueMappingTable.Add( 50, 3 );
            this.hueMappingTable.Add( 75, 4 );
            this.hueMappingTable.Add( 100, 5 );
            this.hueMappingTable.Add( 128, 6 );
            this.hueMappingTable.Add( 150, 7 );
            this.hueMappingTable.Add( 175, 8 );
            this.hueMappingTable.Add( 200, 9 );
            this.hueMappingTable.Add( 225, 10 );
            this.hueMappingTable.Add( 250, 11 );
            this.trackHue.Minimum = 1;
            this.trackHue.Maximum = 11;
          }


          else if( camera.IsNSX || camera.CamModel == "B89X-3218" )
          {
            // Inside this branch, one model gets brightness steps of 7 (position 4 maps to 21,
            // label "+3", and position 26 to 175). The others get steps of 10, except that
            // position 13 pairs with 128 rather than 120.
            if( camera.CamModel == "B89X-3218" )
            {
              this.brightnesMappingTable.Add( 0, 1, "0" );
              this.brightnesMappingTable.Add( 7, 2, "+1" );
              this.brightnesMappingTable.Add( 14, 3, "+2" );
              this.brightnesMappingTable.Add( 21, 4, "+3" );
              this.brightnesMappingTable.Add( 28, 5, "+4" );
              this.brightnesMappingTable.Add( 35, 6, "+5" );
              this.brightnesMappingTable.Add( 42, 7, "+6" );
              this.brightnesMappingTable.Add( 49, 8, "+7" );
              this.brightnesMappingTable.Add( 56, 9, "+8" );
              this.brightnesMappingTable.Add( 63, 10, "+9" );
              this.brightnesMappingTable.Add( 70, 11, "+10" );
              this.brightnesMappingTable.Add( 77, 12, "+11" );
              this.brightnesMappingTable.Add( 84, 13, "+12" );
              this.brightnesMappingTable.Add( 91, 14, "+13" );
              this.brightnesMappingTable.Add( 98, 15, "+14" );
              this.brightnesMappingTable.Add( 105, 16, "+15" );
              this.brightnesMappingTable.Add( 112, 17, "+16" );
              this.brightnesMappingTable.Add( 119, 18, "+17" );
              this.brightnesMappingTable.Add( 126, 19, "+18" );
              this.brightnesMappingTable.Add( 133, 20, "+19" );
              this.brightnesMappingTable.Add( 140, 21, "+20" );
              this.brightnesMappingTable.Add( 147, 22, "+21" );
              this.brightnesMappingTable.Add( 154, 23, "+22" );
              this.brightnesMappingTable.Add( 161, 24, "+23" );
              this.brightnesMappingTable.Add( 168, 25, "+24" );
              this.brightnesMappingTable.Add( 175, 26, "+25" );
            }
            else
            {
              this.brightnesMappingTable.Add( 0, 1, "0" );
              this.brightnesMappingTable.Add( 10, 2, "+1" );
              this.brightnesMappingTable.Add( 20, 3, "+2" );
              this.brightnesMappingTable.Add( 30, 4, "+3" );
              this.brightnesMappingTable.Add( 40, 5, "+4" );
              this.brightnesMappingTable.Add( 50, 6, "+5" );
              this.brightnesMappingTable.Add( 60, 7, "+6" );
              this.brightnesMappingTable.Add( 70, 8, "+7" );
              this.brightnesMappingTable.Add( 80, 9, "+8" );
              this.brightnesMappingTable.Add( 90, 10, "+9" );
              this.brightnesMappingTable.Add( 100, 11, "+10" );
              this.brightnesMappingTable.Add( 110, 12, "+11" );
              this.brightnesMappingTable.Add( 128, 13, "+12" );
              this.brightnesMappingTable.Add( 130, 14, "+13" );
              this.brightnesMappingTable.Add( 140, 15, "+14" );
              this.brightnesMappingTable.Add( 150, 16, "+15" );
              this.brightnesMappingTable.Add( 160, 17, "+16" );
              this.brightnesMappingTable.Add( 170, 18, "+17" );
              this.brightnesMappingTable.Add( 180, 19, "+18" );
              this.brightnesMappingTable.Add( 190, 20, "+19" );
              this.brightnesMappingTable.Add( 200, 21, "+20" );
              this.brightnesMappingTable.Add( 210, 22, "+21" );
              this.brightnesMappingTable.Add( 220, 23, "+22" );
              this.brightnesMappingTable.Add( 230, 24, "+23" );
              this.brightnesMappingTable.Add( 240, 25, "+24" );
              this.brightnesMappingTable.Add( 250, 26, "+25" );
            }
            // Both brightness ladders above have 26 entries, so one range of 1 to 26 fits either
            // of them.
            this.trackBrightness.Minimum = 1;
            this.trackBrightness.Maximum = 26;

            // For these two models the sharpness labels are centred on position 16, which pairs
            // with camera value 150 and label "0". The other models label position 1 as "0". Both
            // ladders cover positions 1 to 26.
            if( camera.CamModel == "BD3270Z" || camera.CamModel == "B89X-3218" )
            {
              this.sharpnessMappingTable.Add( 0, 1, "-15" );
              this.sharpnessMappingTable.Add( 10, 2, "-14" );
              this.sharpnessMappingTable.Add( 20, 3, "-13" );
              this.sharpnessMappingTable.Add( 30, 4, "-12" );
              this.sharpnessMappingTable.Add( 40, 5, "-11" );
              this.sharpnessMappingTable.Add( 50, 6, "-10" );
              this.sharpnessMappingTable.Add( 64, 7, "-9" );
              this.sharpnessMappingTable.Add( 70, 8, "-8" );
              this.sharpnessMappingTable.Add( 80, 9, "-7" );
              this.sharpnessMappingTable.Add( 90, 10, "-6" );
              this.sharpnessMappingTable.Add( 100, 11, "-5" );
              this.sharpnessMappingTable.Add( 110, 12, "-4" );
              this.sharpnessMappingTable.Add( 120, 13, "-3" );
              this.sharpnessMappingTable.Add( 130, 14, "-2" );
              this.sharpnessMappingTable.Add( 140, 15, "-1" );
              this.sharpnessMappingTable.Add( 150, 16, "0" );
              this.sharpnessMappingTable.Add( 160, 17, "+1" );
              this.sharpnessMappingTable.Add( 170, 18, "+2" );
              this.sharpnessMappingTable.Add( 180, 19, "+3" );
              this.sharpnessMappingTable.Add( 190, 20, "+4" );
              this.sharpnessMappingTable.Add( 200, 21, "+5" );
              this.sharpnessMappingTable.Add( 210, 22, "+6" );
              this.sharpnessMappingTable.Add( 220, 23, "+7" );
              this.sharpnessMappingTable.Add( 230, 24, "+8" );
              this.sharpnessMappingTable.Add( 240, 25, "+9" );
              this.sharpnessMappingTable.Add( 250, 26, "+10" );
              this.trackSharpness.Minimum = 1;
              this.trackSharpness.Maximum = 26;
            }
            else
            {
              this.sharpnessMappingTable.Add( 0, 1, "0" );
              this.sharpnessMappingTable.Add( 10, 2, "+1" );
              this.sharpnessMappingTable.Add( 20, 3, "+2" );
              this.sharpnessMappingTable.Add( 30, 4, "+3" );
              this.sharpnessMappingTable.Add( 40, 5, "+4" );
              this.sharpnessMappingTable.Add( 50, 6, "+5" );
              this.sharpnessMappingTable.Add( 60, 7, "+6" );
              this.sharpnessMappingTable.Add( 70, 8, "+7" );
              this.sharpnessMappingTable.Add( 80, 9, "+8" );
              this.sharpnessMappingTable.Add( 90, 10, "+9" );
              this.sharpnessMappingTable.Add( 100, 11, "+10" );
              this.sharpnessMappingTable.Add( 110, 12, "+11" );
              this.sharpnessMappingTable.Add( 128, 13, "+12" );
              this.sharpnessMappingTable.Add( 130, 14, "+13" );
              this.sharpnessMappingTable.Add( 140, 15, "+14" );
              this.sharpnessMappingTable.Add( 150, 16, "+15" );
              this.sharpnessMappingTable.Add( 160, 17, "+16" );
              this.sharpnessMappingTable.Add( 170, 18, "+17" );
              this.sharpnessMappingTable.Add( 180, 19, "+18" );
              this.sharpnessMappingTable.Add( 190, 20, "+19" );
              this.sharpnessMappingTable.Add( 200, 21, "+20" );
              this.sharpnessMappingTable.Add( 210, 22, "+21" );
              this.sharpnessMappingTable.Add( 220, 23, "+22" );
              this.sharpnessMappingTable.Add( 230, 24, "+23" );
              this.sharpnessMappingTable.Add( 240, 25, "+24" );
              this.sharpnessMappingTable.Add( 250, 26, "+25" );
              this.trackSharpness.Minimum = 1;
              this.trackSharpness.Maximum = 26;
            }

            // The contrast label "0" sits at position 14, which pairs with camera value 128.
            // Positions below it read negative and positions above read positive.
            this.contrastMappingTable.Add( 0, 1, "-13" );
            this.contrastMappingTable.Add( 10, 2, "-12" );
            this.contrastMappingTable.Add( 20, 3, "-11" );
            this.contrastMappingTable.Add( 30, 4, "-10" );
            this.contrastMappingTable.Add( 40, 5, "-9" );
            this.contrastMappingTable.Add( 50, 6, "-8" );
            this.contrastMappingTable.Add( 60, 7, "-7" );
            this.contrastMappingTable.Add( 70, 8, "-6" );
            this.contrastMappingTable.Add( 80, 9, "-5" );
            this.contrastMappingTable.Add( 90, 10, "-4" );
            this.contrastMappingTable.Add( 100, 11, "-3" );
            this.contrastMappingTable.Add( 110, 12, "-2" );
            this.contrastMappingTable.Add( 120, 13, "-1" );
            this.contrastMappingTable.Add( 128, 14, "0" );
            this.contrastMappingTable.Add( 140, 15, "1" );
            this.contrastMappingTable.Add( 150, 16, "2" );
            this.contrastMappingTable.Add( 160, 17, "3" );
            this.contrastMappingTable.Add( 170, 18, "4" );
            this.contrastMappingTable.Add( 180, 19, "5" );
            this.contrastMappingTable.Add( 190, 20, "6" );
            this.contrastMappingTable.Add( 200, 21, "7" );
            this.contrastMappingTable.Add( 210, 22, "8" );
            this.contrastMappingTable.Add( 220, 23, "9" );
            this.contrastMappingTable.Add( 230, 24, "10" );
            this.contrastMappingTable.Add( 240, 25, "11" );
            this.contrastMappingTable.Add( 250, 26, "12" );
            this.trackContrast.Minimum = 1;
            this.trackContrast.Maximum = 26;

            // The saturation (color level) label "0" sits at position 13, which pairs with camera
            // value 128.
            this.saturationMappingTable.Add( 0, 1, "-12" );
            this.saturationMappingTable.Add( 10, 2, "-11" );
            this.saturationMappingTable.Add( 20, 3, "-10" );
            this.saturationMappingTable.Add( 30, 4, "-9" );
            this.saturationMappingTable.Add( 40, 5, "-8" );
            this.saturationMappingTable.Add( 50, 6, "-7" );
            this.saturationMappingTable.Add( 60, 7, "-6" );
            this.saturationMappingTable.Add( 70, 8, "-5" );
            this.saturationMappingTable.Add( 80, 9, "-4" );
            this.saturationMappingTable.Add( 90, 10, "-3" );
            this.saturationMappingTable.Add( 100, 11, "-2" );
            this.saturationMappingTable.Add( 110, 12, "-1" );
            this.saturationMappingTable.Add( 128, 13, "0" );
            this.saturationMappingTable.Add( 130, 14, "1" );
            this.saturationMappingTable.Add( 140, 15, "2" );
            this.saturationMappingTable.Add( 150, 16, "3" );
            this.saturationMappingTable.Add( 160, 17, "4" );
            this.saturationMappingTable.Add( 170, 18, "5" );
            this.saturationMappingTable.Add( 180, 19, "6" );
            this.saturationMappingTable.Add( 190, 20, "7" );
            this.saturationMappingTable.Add( 200, 21, "8" );
            this.saturationMappingTable.Add( 210, 22, "9" );
            this.saturationMappingTable.Add( 220, 23, "10" );
            this.saturationMappingTable.Add( 230, 24, "11" );
            this.saturationMappingTable.Add( 240, 25, "12" );
            this.saturationMappingTable.Add( 250, 26, "13" );
            this.trackSaturation.Minimum = 1;
            this.trackSaturation.Maximum = 26;

            // Hue in this branch has only 13 positions, covering camera values 0 to 120 in steps
            // of 10, so its Maximum is 13 rather than 26.
            this.hueMappingTable.Add( 0, 1, "0" );
            this.hueMappingTable.Add( 10, 2, "1" );
            this.hueMappingTable.Add( 20, 3, "2" );
            this.hueMappingTable.Add( 30, 4, "3" );
            this.hueMappingTable.Add( 40, 5, "4" );
            this.hueMappingTable.Add( 50, 6, "5" );
            this.hueMappingTable.Add( 60, 7, "6" );
            this.hueMappingTable.Add( 70, 8, "7" );
            this.hueMappingTable.Add( 80, 9, "8" );
            this.hueMappingTable.Add( 90, 10, "9" );
            this.hueMappingTable.Add( 100, 11, "10" );
            this.hueMappingTable.Add( 110, 12, "11" );
            this.hueMappingTable.Add( 120, 13, "12" );
            this.trackHue.Minimum = 1;
            this.trackHue.Maximum = 13;
          }
          else
          {

            // All remaining models use this brightness ladder. Position 13 pairs with camera value
            // 128 and label "0", so position 1 shows "-12" and position 26 shows "+13".
            this.brightnesMappingTable.Add( 0, 1, "-12" );
            this.brightnesMappingTable.Add( 10, 2, "-11" );
            this.brightnesMappingTable.Add( 20, 3, "-10" );
            this.brightnesMappingTable.Add( 30, 4, "-9" );
            this.brightnesMappingTable.Add( 40, 5, "-8" );
            this.brightnesMappingTable.Add( 50, 6, "-7" );
            this.brightnesMappingTable.Add( 60, 7, "-6" );
            this.brightnesMappingTable.Add( 70, 8, "-5" );
            this.brightnesMappingTable.Add( 80, 9, "-4" );
            this.brightnesMappingTable.Add( 90, 10, "-3" );
            this.brightnesMappingTable.Add( 100, 11, "-2" );
            this.brightnesMappingTable.Add( 110, 12, "-1" );
            this.brightnesMappingTable.Add( 128, 13, "0" );
            this.brightnesMappingTable.Add( 130, 14, "+1" );
            this.brightnesMappingTable.Add( 140, 15, "+2" );
            this.brightnesMappingTable.Add( 150, 16, "+3" );
            this.brightnesMappingTable.Add( 160, 17, "+4" );
            this.brightnesMappingTable.Add( 170, 18, "+5" );
            this.brightnesMappingTable.Add( 180, 19, "+6" );
            this.brightnesMappingTable.Add( 190, 20, "+7" );
            this.brightnesMappingTable.Add( 200, 21, "+8" );
            this.brightnesMappingTable.Add( 210, 22, "+9" );
            this.brightnesMappingTable.Add( 220, 23, "+10" );
            this.brightnesMappingTable.Add( 230, 24, "+11" );
            this.brightnesMappingTable.Add( 240, 25, "+12" );
            this.brightnesMappingTable.Add( 250, 26, "+13" );
            this.trackBrightness.Minimum = 1;
            this.trackBrightness.Maximum = 26;

            // Sharpness here is an identity mapping: position n pairs with camera value n and
            // label "+n". Models with the checked prefix start at position 1. All others also
            // allow position 0, which pairs with value 0.
            if( !camera.CamModel.StartsWith( "BD13" ) )
            {
              this.trackSharpness.Minimum = 0;
              this.sharpnessMappingTable.Add( 0, 0, "0" );
            }
            else
              this.trackSharpness.Minimum = 1;
            this.sharpnessMappingTable.Add( 1, 1, "+1" );
            this.sharpnessMappingTable.Add( 2, 2, "+2" );
            this.sharpnessMappingTable.Add( 3, 3, "+3" );
            this.sharpnessMappingTable.Add( 4, 4, "+4" );
            this.sharpnessMappingTable.Add( 5, 5, "+5" );
            this.sharpnessMappingTable.Add( 6, 6, "+6" );
            this.sharpnessMappingTable.Add( 7, 7, "+7" );
            this.sharpnessMappingTable.Add( 8, 8, "+8" );
            this.sharpnessMappingTable.Add( 9, 9, "+9" );
            this.sharpnessMappingTable.Add( 10, 10, "+10" );
            this.sharpnessMappingTable.Add( 11, 11, "+11" );
            this.sharpnessMappingTable.Add( 12, 12, "+12" );
            this.sharpnessMappingTable.Add( 13, 13, "+13" );
            this.sharpnessMappingTable.Add( 14, 14, "+14" );
            this.sharpnessMappingTable.Add( 15, 15, "+15" );
            this.trackSharpness.Maximum = 15;

            // Contrast and saturation in this branch put label "0" at position 7, which pairs with
            // camera value 64. Steps of 10 follow on both sides.
            this.contrastMappingTable.Add( 0, 1, "-6" );
            this.contrastMappingTable.Add( 10, 2, "-5" );
            this.contrastMappingTable.Add( 20, 3, "-4" );
            this.contrastMappingTable.Add( 30, 4, "-3" );
            this.contrastMappingTable.Add( 40, 5, "-2" );
            this.contrastMappingTable.Add( 50, 6, "-1" );
            this.contrastMappingTable.Add( 64, 7, "0" );
            this.contrastMappingTable.Add( 70, 8, "+1" );
            this.contrastMappingTable.Add( 80, 9, "+2" );
            this.contrastMappingTable.Add( 90, 10, "+3" );
            this.contrastMappingTable.Add( 100, 11, "+4" );
            this.contrastMappingTable.Add( 110, 12, "+5" );
            this.contrastMappingTable.Add( 120, 13, "+6" );
            this.contrastMappingTable.Add( 130, 14, "+7" );
            this.contrastMappingTable.Add( 140, 15, "+8" );
            this.contrastMappingTable.Add( 150, 16, "+9" );
            this.contrastMappingTable.Add( 160, 17, "+10" );
            this.contrastMappingTable.Add( 170, 18, "+11" );
            this.contrastMappingTable.Add( 180, 19, "+12" );
            this.contrastMappingTable.Add( 190, 20, "+13" );
            this.contrastMappingTable.Add( 200, 21, "+14" );
            this.contrastMappingTable.Add( 210, 22, "+15" );
            this.contrastMappingTable.Add( 220, 23, "+16" );
            this.contrastMappingTable.Add( 230, 24, "+17" );
            this.contrastMappingTable.Add( 240, 25, "+18" );
            this.contrastMappingTable.Add( 250, 26, "+19" );
            this.trackContrast.Minimum = 1;
            this.trackContrast.Maximum = 26;

            this.saturationMappingTable.Add( 0, 1, "-6" );
            this.saturationMappingTable.Add( 10, 2, "-5" );
            this.saturationMappingTable.Add( 20, 3, "-4" );
            this.saturationMappingTable.Add( 30, 4, "-3" );
            this.saturationMappingTable.Add( 40, 5, "-2" );
            this.saturationMappingTable.Add( 50, 6, "-1" );
            this.saturationMappingTable.Add( 64, 7, "0" );
            this.saturationMappingTable.Add( 70, 8, "+1" );
            this.saturationMappingTable.Add( 80, 9, "+2" );
            this.saturationMappingTable.Add( 90, 10, "+3" );
            this.saturationMappingTable.Add( 100, 11, "+4" );
            this.saturationMappingTable.Add( 110, 12, "+5" );
            this.saturationMappingTable.Add( 120, 13, "+6" );
            this.saturationMappingTable.Add( 130, 14, "+7" );
            this.saturationMappingTable.Add( 140, 15, "+8" );
            this.saturationMappingTable.Add( 150, 16, "+9" );
            this.saturationMappingTable.Add( 160, 17, "+10" );
            this.saturationMappingTable.Add( 170, 18, "+11" );
            this.saturationMappingTable.Add( 180, 19, "+12" );
            this.saturationMappingTable.Add( 190, 20, "+13" );
            this.saturationMappingTable.Add( 200, 21, "+14" );
            this.saturationMappingTable.Add( 210, 22, "+15" );
            this.saturationMappingTable.Add( 220, 23, "+16" );
            this.saturationMappingTable.Add( 230, 24, "+17" );
            this.saturationMappingTable.Add( 240, 25, "+18" );
            this.saturationMappingTable.Add( 250, 26, "+19" );
            this.trackSaturation.Minimum = 1;
            this.trackSaturation.Maximum = 26;

            // Hue in this branch has 26 positions, with label "0" at position 13, which pairs with
            // camera value 128.
            this.hueMappingTable.Add( 0, 1, "-12" );
            this.hueMappingTable.Add( 10, 2, "-11" );
            this.hueMappingTable.Add( 20, 3, "-10" );
            this.hueMappingTable.Add( 30, 4, "-9" );
            this.hueMappingTable.Add( 40, 5, "-8" );
            this.hueMappingTable.Add( 50, 6, "-7" );
            this.hueMappingTable.Add( 60, 7, "-6" );
            this.hueMappingTable.Add( 70, 8, "-5" );
            this.hueMappingTable.Add( 80, 9, "-4" );
            this.hueMappingTable.Add( 90, 10, "-3" );
            this.hueMappingTable.Add( 100, 11, "-2" );
            this.hueMappingTable.Add( 110, 12, "-1" );
            this.hueMappingTable.Add( 128, 13, "0" );
            this.hueMappingTable.Add( 130, 14, "1" );
            this.hueMappingTable.Add( 140, 15, "2" );
            this.hueMappingTable.Add( 150, 16, "3" );
            this.hueMappingTable.Add( 160, 17, "4" );
            this.hueMappingTable.Add( 170, 18, "5" );
            this.hueMappingTable.Add( 180, 19, "6" );
            this.hueMappingTable.Add( 190, 20, "7" );
            this.hueMappingTable.Add( 200, 21, "8" );
            this.hueMappingTable.Add( 210, 22, "9" );
            this.hueMappingTable.Add( 220, 23, "10" );
            this.hueMappingTable.Add( 230, 24, "11" );
            this.hueMappingTable.Add( 240, 25, "12" );
            this.hueMappingTable.Add( 250, 26, "13" );
            this.trackHue.Minimum = 1;
            this.trackHue.Maximum = 26;
          }


          // The flag is cleared before the sliders are positioned below. Those moves therefore
          // stamp lastChangeTime, which pushes the first send back by at least a second. Each move
          // also rewrites the working field with the table's camera value for that position, and
          // the timer sends it if it differs from the value read.
          isInitMode = false;

          // Enables each supported slider and both buttons. It also reads the firmware date, which
          // can disable four sliders again.
          EnableInput( true );
        }
        else
        {
          EnableInput( false );
          // Reached when the camera returned no options; reported as a reception failure for the
          // image-settings group.
          throw new CameraParamsReceptionException( camera.conString, "ImageSettings", "" );
        }

        // выставляем положение трэкбаров
        if( beforeImageSettings.IsBrightnessSupported )
        {
          // The slider position comes from the camera value through the table, and the label comes
          // from the position. Unsupported options leave their slider disabled.
          trackBrightness.Value = (int) brightnesMappingTable.GetInValueByExtValue( beforeImageSettings.Brightness );
          lblBrightness.Text = brightnesMappingTable.GetRepresentation( trackBrightness.Value );
        }
        else
          trackBrightness.Enabled = false;

        if( beforeImageSettings.IsSharpnessSupported )
        {
          trackSharpness.Value = (int) sharpnessMappingTable.GetInValueByExtValue( beforeImageSettings.Sharpness );
          lblSharpness.Text = sharpnessMappingTable.GetRepresentation( trackSharpness.Value );
        }
        else
          trackSharpness.Enabled = false;

        if( beforeImageSettings.IsContrastSupported )
        {
          trackContrast.Value = (int) contrastMappingTable.GetInValueByExtValue( beforeImageSettings.Contrast );
          lblContrast.Text = contrastMappingTable.GetRepresentation( trackContrast.Value );
        }
        else
          trackContrast.Enabled = false;

        // The saturation slider and label show the ColorLevel option, using the saturation table.
        if( beforeImageSettings.IsColorLevelSupported )
        {
          // i use saturationMappingTable here, becouse it has colorlevels
          trackSaturation.Value = (int) saturationMappingTable.GetInValueByExtValue( beforeImageSettings.ColorLevel );
          lblSaturation.Text = saturationMappingTable.GetRepresentation( trackSaturation.Value );
        }
        else
          trackSaturation.Enabled = false;

        if( beforeImageSettings.IsExpcompSupported )
        {
          // Exposure compensation uses no table. The raw camera value is the slider position, so
          // it must fall within the designer range of 1 to 15.
          trackExpcomp.Value = (int) beforeImageSettings.Expcomp;
          lblExpcomp.Text = trackExpcomp.Value.ToString();
        }
        else
          trackExpcomp.Enabled = false;
        if( beforeImageSettings.IsHueSupported )
        {
          trackHue.Value = (int) hueMappingTable.GetInValueByExtValue( beforeImageSettings.Hue );
          lbHueVal.Text = hueMappingTable.GetRepresentation( trackHue.Value );
        }
        else
          trackHue.Enabled = false;

        // The event has been signaled since construction, and Set leaves it signaled, so the first
        // tick can take it.
        setImageOccupied.Set();
        // Polls every 100 ms. Each tick stops the timer on entry and starts it again on exit, so
        // ticks never overlap.
        updateImageSettingsTimer.Interval = 100;
        updateImageSettingsTimer.Elapsed += new ElapsedEventHandler( updateImageSettingsTimer_Elapsed );
        updateImageSettingsTimer.Start();
      }
    }

    /// <summary>
    /// The steps run in this order: detach the timer, wait for any send in progress, optionally
    /// restore, then save.
    /// </summary>
    private void ImageSettingsForm_FormClosing( Object sender, FormClosingEventArgs e )
    {
      // The handler is removed before Stop. If a tick in progress restarts the timer from its
      // finally block, no further handler call follows.
      updateImageSettingsTimer.Elapsed -= new ElapsedEventHandler( updateImageSettingsTimer_Elapsed );
      updateImageSettingsTimer.Stop();
      // Blocks the UI thread until any timer send releases the event, and then keeps the event.
      // Closing code never overlaps a send, and nothing releases the event afterwards.
      setImageOccupied.WaitOne();

      // On Cancel, the opening snapshot is sent back only if one of the six values differs from
      // what the timer last sent. For example, brightness opened at 25 and the timer sent 40, so
      // Cancel sends 25 again. Moves made within the last second were never sent, so they are not
      // counted. SaveImageOptions then runs for every close result, OK included.
      try
      {

        // если закрылись по Cancel, возвращаем все как было ранее
        if( this.DialogResult == DialogResult.Cancel )
          if( initImageSettings != null && afterImageSettings != null )
          {
            // сравниваем начальные настройки и те которые могли измениться в trackBarsе
            if( initImageSettings.Brightness != afterImageSettings.Brightness ||
              initImageSettings.Sharpness != afterImageSettings.Sharpness ||
              initImageSettings.Contrast != afterImageSettings.Contrast ||
              initImageSettings.ColorLevel != afterImageSettings.ColorLevel ||
              initImageSettings.Expcomp != afterImageSettings.Expcomp ||
              initImageSettings.Hue != afterImageSettings.Hue )
              camera.SetImageOptions( initImageSettings );
          }

        // По любому, и при нажатии Cancel сохраняем настройки в флэш камеры
        camera.SaveImageOptions();
      }
      catch( Exception ex )
      {
        // Failures are published through ExceptionManager instead of thrown, so the form still
        // closes.
        ExceptionManager.Publish( new CameraParamsSetException( camera.conString, "ImageSettings", ex ) );
      }
    }
    #endregion ================= Обработчики событий формы ==========================

    #region -------------------- Обработчики событий trackbar'ов --------------------------
    /// <summary>
    /// One handler serves all six trackbars and dispatches on the control's Name, so renaming a
    /// trackbar in the designer silently stops its updates. Events raised before Load creates the
    /// working copy are ignored.
    /// </summary>
    private void trackBar_ValueChanged( object sender, System.EventArgs e )
    {
      TrackBar trackBar = sender as TrackBar;
      if( trackBar != null && beforeImageSettings != null )
      {
        // Only moves made outside init mode count as user activity for the timer's one-second
        // quiet check.
        if( !isInitMode )
          lastChangeTime = DateTime.Now;
        switch( trackBar.Name )
        {
          case "trackBrightness":  // произошла смена Brightness
            // The position is mapped to a camera value and cast to byte. For example, in the first
            // model branch position 10 gives 50. Every table value is at most 250, so the cast
            // keeps it intact.
            this.beforeImageSettings.Brightness = (byte) this.brightnesMappingTable.GetExtValueByInValue( trackBar.Value );
            lblBrightness.Text = this.brightnesMappingTable.GetRepresentation( trackBar.Value );
            break;

          case "trackContrast":
            this.beforeImageSettings.Contrast = (byte) this.contrastMappingTable.GetExtValueByInValue( trackBar.Value );
            lblContrast.Text = this.contrastMappingTable.GetRepresentation( trackBar.Value );
            break;

          case "trackSaturation":
          case "trackColorLevel":
            // Both names route to ColorLevel through the saturation table.
            this.beforeImageSettings.ColorLevel = (byte) this.saturationMappingTable.GetExtValueByInValue( trackBar.Value );
            lblSaturation.Text = this.saturationMappingTable.GetRepresentation( trackBar.Value );
            break;
     
          case "trackSharpness":
            this.beforeImageSettings.Sharpness = (byte) this.sharpnessMappingTable.GetExtValueByInValue( trackBar.Value );
            lblSharpness.Text = this.sharpnessMappingTable.GetRepresentation( trackBar.Value );
            break;

          case "trackExpcomp":
            // Exposure compensation is stored as the raw position with no mapping.
            this.beforeImageSettings.Expcomp = (byte) trackBar.Value;
            lblExpcomp.Text = trackBar.Value.ToString();
            break;
          case "trackHue":
            this.beforeImageSettings.Hue = (byte) this.hueMappingTable.GetExtValueByInValue( trackBar.Value );
            lbHueVal.Text = this.hueMappingTable.GetRepresentation( trackBar.Value );
            break;
        }
      }
    }
    #endregion ================= Обработчики событий trackbar'ов =======================

    #region -------------------- функция таймера --------------------------
    /// <summary>
    /// Sends the working copy once the user has been idle for a second. The event serializes these
    /// sends with FormClosing, and every early return still passes through the outer finally that
    /// restarts the timer.
    /// </summary>
    void updateImageSettingsTimer_Elapsed( object sender, ElapsedEventArgs e )
    {
      // Stopping first keeps a slow camera call from overlapping the next tick.
      updateImageSettingsTimer.Stop();
      try
      {
        // The tick returns at once if the last user move was under a second ago. For a move at
        // time t, ticks up to t+0.9 s return early, and the first tick at or after t+1.0 s
        // proceeds. It then waits up to 1000 ms for the event and skips this tick if it cannot
        // take it.
        try
        {
          // если последнее изменение параметров произошло менее секунды тому, то выходим
          if( DateTime.Now - lastChangeTime < new TimeSpan( 0, 0, 0, 1 ) ) return;


          // проверяем, не занимаются ли сейчас другим делом инструментом setImageOccupied
          if( !setImageOccupied.WaitOne( 1000, false ) ) return; // если занимаются, просто выходим

          // Once the event is taken, the inner finally releases it even if SetImageOptions throws,
          // so later ticks and FormClosing are not blocked.
          try
          {
            // смотрим, не изменились ли параметры
            if( beforeImageSettings.Brightness != afterImageSettings.Brightness ||
              beforeImageSettings.Sharpness != afterImageSettings.Sharpness ||
              beforeImageSettings.Contrast != afterImageSettings.Contrast ||
              beforeImageSettings.Hue != afterImageSettings.Hue ||
              beforeImageSettings.ColorLevel != afterImageSettings.ColorLevel ||
              beforeImageSettings.Expcomp != afterImageSettings.Expcomp )
            {
              // если смена произошла, запоминаем те что после смены
              afterImageSettings.Brightness = beforeImageSettings.Brightness;
              // The six fields are copied one by one into the existing object, not by replacing
              // it. Its other option fields keep the values cloned at load, and the same instance
              // is passed to SetImageOptions each time.
              afterImageSettings.Sharpness = beforeImageSettings.Sharpness;
              afterImageSettings.Contrast = beforeImageSettings.Contrast;
              afterImageSettings.ColorLevel = beforeImageSettings.ColorLevel;
              afterImageSettings.Hue = beforeImageSettings.Hue;
              afterImageSettings.Expcomp = beforeImageSettings.Expcomp;

              // и устанавливаем
              camera.SetImageOptions( afterImageSettings );
            }
          }
          finally
          {
            // Released on both success and failure.
            setImageOccupied.Set();
          }
        }
        catch( Exception ex )
        {
          // Camera errors are published and swallowed. The tick ends normally and the timer keeps
          // polling.
          ExceptionManager.Publish( ex );
        }
      }
      finally
      {
        // Restarts polling after every tick, including early returns and failures.
        updateImageSettingsTimer.Start();
      }
    }
    #endregion ================= функция таймера =======================

    #region -------------------- Методы --------------------------
    /// <summary>
    /// Requires beforeImageSettings to be non-null. Each listed slider is enabled only when enable
    /// is true and the working copy reports that option as supported.
    /// </summary>
    private void EnableInput( bool enable )
    {
      trackBrightness.Enabled = enable && beforeImageSettings.IsBrightnessSupported;
      trackContrast.Enabled = enable && beforeImageSettings.IsContrastSupported;
      trackSaturation.Enabled = enable && beforeImageSettings.IsColorLevelSupported;
      trackSharpness.Enabled = enable && beforeImageSettings.IsSharpnessSupported;
      trackExpcomp.Enabled = enable && beforeImageSettings.IsExpcompSupported;

      // The OK and defaults buttons follow the flag alone, without any support check.
      btOk.Enabled = btDefaultImageSet.Enabled = enable;

      // Reads the firmware date from the video configuration on every call, including calls that
      // disable input.
      int date = (camera.GetVideoConfig() as BDSeriesVideoOptions).GetFirmwareDate();
      // Версия прошивки от 22.10.2011 не поддерживает установку данный параметров (баг прошивки)
      if( camera.CamModel == "BD133" && date == 201110) 
      {
        // Applied after the general enabling. For this model and firmware date, these four sliders
        // stay disabled even when enable is true.
        this.trackBrightness.Enabled = trackSaturation.Enabled = trackContrast.Enabled = trackHue.Enabled = false;
      }
    }

    /// <summary>
    /// Sends the options and then saves them, in that order. A CameraParamsSetException passes
    /// through unchanged, and any other failure is wrapped in one with the connection string.
    /// </summary>
    private void SaveSettingsToCamera( BDSeriesImageOptions imageSettings )
    {
      try
      {
        camera.SetImageOptions( imageSettings );
        camera.SaveImageOptions();
      }
      catch( CameraParamsSetException ex )
      {
        throw ex;
      }
      catch( Exception ex )
      {
        throw new CameraParamsSetException( camera.conString, "ImageSettings", ex );
      }
    }
    #endregion ================= Методы ==========================

    #region -------------------- Обработчики событий кнопок --------------------------
    /// <summary>
    /// Stops the timer so no later tick sends. It then sends the working copy directly, so moves
    /// made within the last second also reach the camera. The button's DialogResult then closes the
    /// form, and FormClosing saves. afterImageSettings is not updated here.
    /// </summary>
    void btOk_Click( object sender, EventArgs e )
    {
      updateImageSettingsTimer.Stop();
      camera.SetImageOptions( this.beforeImageSettings );
    }

    void btDefaultImageSet_Click( Object sender, EventArgs e )
    {
      // The timer is paused while the sliders are moved, so no tick sends a half-applied set.
      updateImageSettingsTimer.Stop();
      try
      {
        try
        {
          // Input is disabled and isInitMode is set, so these moves don't stamp lastChangeTime.
          // Each move still writes the working copy through the handler, so the first tick after
          // the restart sends the defaults if the last user move was at least a second ago.
          EnableInput( false );
          isInitMode = true;

          BDSeriesImageOptions defaultSettings = (BDSeriesImageOptions) camera.GetDefaultImageSet();

          // Four sliders are set unconditionally from the defaults through their tables. Hue and
          // exposure compensation are set only when the defaults report them as supported.
          this.trackBrightness.Value = (int) brightnesMappingTable.GetInValueByExtValue( defaultSettings.Brightness );
          this.trackSharpness.Value = (int) sharpnessMappingTable.GetInValueByExtValue( defaultSettings.Sharpness );
          this.trackContrast.Value = (int) contrastMappingTable.GetInValueByExtValue( defaultSettings.Contrast );
          this.trackSaturation.Value = (int) saturationMappingTable.GetInValueByExtValue( defaultSettings.ColorLevel );

          if( defaultSettings.IsHueSupported )
            this.trackHue.Value = (int) hueMappingTable.GetInValueByExtValue( defaultSettings.Hue );

          if( defaultSettings.IsExpcompSupported )
            this.trackExpcomp.Value = (int) defaultSettings.Expcomp;

          isInitMode = false;

          EnableInput( true );
        }
        catch( Exception ex )
        {
          // Any failure while reading or applying the defaults is reported as a
          // CameraParamsSetException for the image-settings group.
          throw new CameraParamsSetException( camera.conString, "ImageSettings", ex ); 

        }
      }
      finally
      {
        // The timer restarts whether the defaults applied or failed.
        updateImageSettingsTimer.Start();
      }
    }
    #endregion

    /// <summary>
    /// Disposes the components container when called from Dispose, then lets the base form release
    /// its controls.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing && ( components != null ) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    /// <summary>
    /// Creates the controls, applies the localized resources, and wires all six trackbars to
    /// trackBar_ValueChanged. It also sets the OK and Cancel dialog results as the form's Accept
    /// and Cancel buttons, and hooks Load and FormClosing. The Maximum of 100 on the mapped sliders
    /// is replaced in Load.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( ImageSettingsForm ) );
      this.trackContrast = new System.Windows.Forms.TrackBar();
      this.trackBrightness = new System.Windows.Forms.TrackBar();
      this.btDefaultImageSet = new System.Windows.Forms.Button();
      this.trackSaturation = new System.Windows.Forms.TrackBar();
      this.label14 = new System.Windows.Forms.Label();
      this.label11 = new System.Windows.Forms.Label();
      this.label12 = new System.Windows.Forms.Label();
      this.btOk = new System.Windows.Forms.Button();
      this.btCancel = new System.Windows.Forms.Button();
      this.trackSharpness = new System.Windows.Forms.TrackBar();
      this.label1 = new System.Windows.Forms.Label();
      this.lblBrightness = new System.Windows.Forms.Label();
      this.lblContrast = new System.Windows.Forms.Label();
      this.lblSaturation = new System.Windows.Forms.Label();
      this.lblSharpness = new System.Windows.Forms.Label();
      this.lblExpcomp = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.trackExpcomp = new System.Windows.Forms.TrackBar();
      this.trackHue = new System.Windows.Forms.TrackBar();
      this.lbHueVal = new System.Windows.Forms.Label();
      this.lbHue = new System.Windows.Forms.Label();
      ( (System.ComponentModel.ISupportInitialize) ( this.trackContrast ) ).BeginInit();
      ( (System.ComponentModel.ISupportInitialize) ( this.trackBrightness ) ).BeginInit();
      ( (System.ComponentModel.ISupportInitialize) ( this.trackSaturation ) ).BeginInit();
      ( (System.ComponentModel.ISupportInitialize) ( this.trackSharpness ) ).BeginInit();
      ( (System.ComponentModel.ISupportInitialize) ( this.trackExpcomp ) ).BeginInit();
      ( (System.ComponentModel.ISupportInitialize) ( this.trackHue ) ).BeginInit();
      this.SuspendLayout();
      // 
      // trackContrast
      // 
      this.trackContrast.BackColor = System.Drawing.SystemColors.Control;
      resources.ApplyResources( this.trackContrast, "trackContrast" );
      this.trackContrast.Maximum = 100;
      this.trackContrast.Name = "trackContrast";
      this.trackContrast.TabStop = false;
      this.trackContrast.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
      this.trackContrast.ValueChanged += new System.EventHandler( this.trackBar_ValueChanged );
      // 
      // trackBrightness
      // 
      this.trackBrightness.BackColor = System.Drawing.SystemColors.Control;
      resources.ApplyResources( this.trackBrightness, "trackBrightness" );
      this.trackBrightness.Maximum = 100;
      this.trackBrightness.Name = "trackBrightness";
      this.trackBrightness.TabStop = false;
      this.trackBrightness.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
      this.trackBrightness.ValueChanged += new System.EventHandler( this.trackBar_ValueChanged );
      // 
      // btDefaultImageSet
      // 
      resources.ApplyResources( this.btDefaultImageSet, "btDefaultImageSet" );
      this.btDefaultImageSet.Name = "btDefaultImageSet";
      this.btDefaultImageSet.UseVisualStyleBackColor = true;
      this.btDefaultImageSet.Click += new System.EventHandler( this.btDefaultImageSet_Click );
      // 
      // trackSaturation
      // 
      this.trackSaturation.BackColor = System.Drawing.SystemColors.Control;
      resources.ApplyResources( this.trackSaturation, "trackSaturation" );
      this.trackSaturation.Maximum = 100;
      this.trackSaturation.Name = "trackSaturation";
      this.trackSaturation.TabStop = false;
      this.trackSaturation.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
      this.trackSaturation.ValueChanged += new System.EventHandler( this.trackBar_ValueChanged );
      // 
      // label14
      // 
      resources.ApplyResources( this.label14, "label14" );
      this.label14.Name = "label14";
      // 
      // label11
      // 
      resources.ApplyResources( this.label11, "label11" );
      this.label11.Name = "label11";
      // 
      // label12
      // 
      resources.ApplyResources( this.label12, "label12" );
      this.label12.Name = "label12";
      // 
      // btOk
      // 
      resources.ApplyResources( this.btOk, "btOk" );
      this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btOk.Name = "btOk";
      this.btOk.UseVisualStyleBackColor = true;
      this.btOk.Click += new System.EventHandler( this.btOk_Click );
      // 
      // btCancel
      // 
      resources.ApplyResources( this.btCancel, "btCancel" );
      this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btCancel.Name = "btCancel";
      this.btCancel.UseVisualStyleBackColor = true;
      // 
      // trackSharpness
      // 
      this.trackSharpness.BackColor = System.Drawing.SystemColors.Control;
      resources.ApplyResources( this.trackSharpness, "trackSharpness" );
      this.trackSharpness.Maximum = 100;
      this.trackSharpness.Name = "trackSharpness";
      this.trackSharpness.TabStop = false;
      this.trackSharpness.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
      this.trackSharpness.ValueChanged += new System.EventHandler( this.trackBar_ValueChanged );
      // 
      // label1
      // 
      resources.ApplyResources( this.label1, "label1" );
      this.label1.Name = "label1";
      // 
      // lblBrightness
      // 
      resources.ApplyResources( this.lblBrightness, "lblBrightness" );
      this.lblBrightness.Name = "lblBrightness";
      // 
      // lblContrast
      // 
      resources.ApplyResources( this.lblContrast, "lblContrast" );
      this.lblContrast.Name = "lblContrast";
      // 
      // lblSaturation
      // 
      resources.ApplyResources( this.lblSaturation, "lblSaturation" );
      this.lblSaturation.Name = "lblSaturation";
      // 
      // lblSharpness
      // 
      resources.ApplyResources( this.lblSharpness, "lblSharpness" );
      this.lblSharpness.Name = "lblSharpness";
      // 
      // lblExpcomp
      // 
      resources.ApplyResources( this.lblExpcomp, "lblExpcomp" );
      this.lblExpcomp.Name = "lblExpcomp";
      // 
      // label3
      // 
      resources.ApplyResources( this.label3, "label3" );
      this.label3.Name = "label3";
      // 
      // trackExpcomp
      // 
      this.trackExpcomp.BackColor = System.Drawing.SystemColors.Control;
      resources.ApplyResources( this.trackExpcomp, "trackExpcomp" );
      this.trackExpcomp.Maximum = 15;
      this.trackExpcomp.Minimum = 1;
      this.trackExpcomp.Name = "trackExpcomp";
      this.trackExpcomp.TabStop = false;
      this.trackExpcomp.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
      this.trackExpcomp.Value = 1;
      this.trackExpcomp.ValueChanged += new System.EventHandler( this.trackBar_ValueChanged );
      // 
      // trackHue
      // 
      resources.ApplyResources( this.trackHue, "trackHue" );
      this.trackHue.LargeChange = 10;
      this.trackHue.Maximum = 100;
      this.trackHue.Name = "trackHue";
      this.trackHue.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
      this.trackHue.ValueChanged += new System.EventHandler( this.trackBar_ValueChanged );
      // 
      // lbHueVal
      // 
      resources.ApplyResources( this.lbHueVal, "lbHueVal" );
      this.lbHueVal.Name = "lbHueVal";
      // 
      // lbHue
      // 
      resources.ApplyResources( this.lbHue, "lbHue" );
      this.lbHue.Name = "lbHue";
      // 
      // ImageSettingsForm
      // 
      this.AcceptButton = this.btOk;
      resources.ApplyResources( this, "$this" );
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btCancel;
      this.Controls.Add( this.label3 );
      this.Controls.Add( this.trackHue );
      this.Controls.Add( this.lbHueVal );
      this.Controls.Add( this.lbHue );
      this.Controls.Add( this.lblExpcomp );
      this.Controls.Add( this.trackExpcomp );
      this.Controls.Add( this.lblSharpness );
      this.Controls.Add( this.lblSaturation );
      this.Controls.Add( this.lblContrast );
      this.Controls.Add( this.lblBrightness );
      this.Controls.Add( this.label1 );
      this.Controls.Add( this.trackSharpness );
      this.Controls.Add( this.btCancel );
      this.Controls.Add( this.btOk );
      this.Controls.Add( this.btDefaultImageSet );
      this.Controls.Add( this.trackContrast );
      this.Controls.Add( this.trackSaturation );
      this.Controls.Add( this.trackBrightness );
      this.Controls.Add( this.label12 );
      this.Controls.Add( this.label11 );
      this.Controls.Add( this.label14 );
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ImageSettingsForm";
      this.TopMost = true;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler( this.ImageSettingsForm_FormClosing );
      this.Load += new System.EventHandler( this.ImageSettingsForm_Load );
      ( (System.ComponentModel.ISupportInitialize) ( this.trackContrast ) ).EndInit();
      ( (System.ComponentModel.ISupportInitialize) ( this.trackBrightness ) ).EndInit();
      ( (System.ComponentModel.ISupportInitialize) ( this.trackSaturation ) ).EndInit();
      ( (System.ComponentModel.ISupportInitialize) ( this.trackSharpness ) ).EndInit();
      ( (System.ComponentModel.ISupportInitialize) ( this.trackExpcomp ) ).EndInit();
      ( (System.ComponentModel.ISupportInitialize) ( this.trackHue ) ).EndInit();
      this.ResumeLayout( false );
      this.PerformLayout();

    }

    /// <summary>
    /// Container that Dispose releases when it is non-null.
    /// </summary>
    private IContainer components;
    /// <summary>
    /// The four mapped sliders get their Minimum and Maximum from Load to match the chosen tables.
    /// </summary>
    private TrackBar trackContrast;
    private TrackBar trackBrightness;
    private Button btDefaultImageSet;
    private TrackBar trackSaturation;
    private Label label14;
    private Label label11;
    private Label label12;
    private Button btOk;
    private Button btCancel;
    private TrackBar trackSharpness;
    private Label label1;
    private Label lblBrightness;
    private Label lblContrast;
    private Label lblSaturation;
    private Label lblSharpness;
    private Label lblExpcomp;
    private Label label3;
    /// <summary>
    /// The designer range of 1 to 15 is the only range for this slider, and its position is used
    /// directly as the camera value.
    /// </summary>
    private TrackBar trackExpcomp;
    /// <summary>
    /// Load replaces this slider's designer range with 1 to 11, 1 to 13 or 1 to 26, depending on
    /// the model branch.
    /// </summary>
    private TrackBar trackHue;
    private Label lbHueVal;
    private Label lbHue;


  }
}
