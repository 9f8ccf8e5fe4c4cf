/*
 * Browses a recorded video archive as a tree of device, month, day and 30-minute interval nodes,
 * draws the recordings of a selected month or day as coloured bars on a grid, and plays a selected
 * interval in an embedded player. Data comes in through the PlayFiles overloads or, when none were
 * given, from a record storage built from the application settings during Load. Month, day and
 * interval nodes are filled on expansion, triggered by empty placeholder children. Selecting a
 * node switches between the month grid, the day grid and the player panel, and all three read
 * files through one SourceStream shared with the FramePresentController. The grid Paint handlers
 * compute the cell sizes and seconds per pixel that the bar code uses, so bars land in the right
 * place only after their grid has been painted. A System.Timers timer extends today's last
 * interval every 10 seconds through Invoke, and FormClosing tears everything down in a fixed
 * order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using VideoSource;

using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.FilePlayer;
using Peldatro.RecordFileStream;
using Peldatro.RecordFileStreamBase;
using Peldatro.RecordStorage;
using Peldatro.WaveWrapper;

namespace Peldatro.FilePlayerEx
{
  /// <summary>
  /// the player for viewing of archive on disk with a monthly calendar
  /// </summary>
  public class MonthGridPlayerForm : Form
  {
    /// <summary>
    /// Set by every PlayFiles overload and passed to the settings dialog. It stays false when the
    /// form is shown without PlayFiles.
    /// </summary>
    private bool                          isFixedDataSourceMode;
    /// <summary>
    /// True only while SelectDateTime moves the selection to an interval node. During that time
    /// BeforeExpand leaves month nodes unloaded and AfterSelect ignores day nodes. A finally block
    /// clears it.
    /// </summary>
    private bool                          isTimeLableDoubleClickProcessing;
    private SimpleExecuteDelegate         showMessageTextDelegate;
    /// <summary>
    /// Set by the first FormClosing, so any later closing event returns at once and teardown runs a
    /// single time.
    /// </summary>
    private bool                          isFormClosingPending;
    private SetMessageLocationDelegate    setMessageLocation;
    /// <summary>
    /// Read in the constructor and written back on close, on OSD switches and when the settings
    /// dialog changes something. Load reads the monitor, OSD and list-view values from it.
    /// </summary>
    private ApplicationSettings           applicationSettings;
    /// <summary>
    /// Either passed in by PlayFiles, or created from the settings in Load or in the settings
    /// handler. FormClosing disposes it only while isDisposeRecordStorage is still true.
    /// </summary>
    private Peldatro.RecordStorage.RecordStorage recordStorage;
    /// <summary>
    /// Caption dictionaries for the two grids, keyed by the lower-cased control name.
    /// SortedDictionary enumerates in key order, so the zero-padded names give the left-to-right
    /// and top-to-bottom caption order that the Paint handlers rely on.
    /// </summary>
    private SortedDictionary<string, Label> hourDLabels = new SortedDictionary<string, Label>();
    private SortedDictionary<string, Label> minuteDLabels = new SortedDictionary<string, Label>();
    private SortedDictionary<string, Label> hourLabels = new SortedDictionary<string, Label>();
    private SortedDictionary<string, Label> dayLabels = new SortedDictionary<string, Label>();
    /// <summary>
    /// The bars currently placed on one of the grids. RemoveTimeIntervalLabels detaches their
    /// handlers, disposes them and empties the list before another grid is drawn.
    /// </summary>
    private List<TimeIntervalLabel> timeIntervalLabels = new List<TimeIntervalLabel>();
    /// <summary>
    /// Set by the PlayFiles overloads once they have built the tree, so Load skips LoadChannelsList
    /// and keeps their nodes.
    /// </summary>
    private bool                    isFilesLoadComplete;
    /// <summary>
    /// Cached month and day grid images. Null means the next Paint of that grid rebuilds it. Both
    /// are replaced under panGridBitmapLocking, which the Paint handlers, Resize and FormClosing
    /// all take.
    /// </summary>
    private Bitmap                  panGridBitmap;
    private Bitmap                  panGridDBitmap;
    private object                  panGridBitmapLocking = new object();
    /// <summary>
    /// One hour in milliseconds, the length of one day-grid row.
    /// </summary>
    int                   durationMillisecondsD = 3600000;
    /// <summary>
    /// One day in milliseconds, the length of one month-grid row.
    /// </summary>
    int                   durationMilliseconds = 86400000;
    /// <summary>
    /// Origins and cell sizes of the two grids. The init fields hold the designer positions of the
    /// 00 captions and are read once in Load. The first fields and the cell sizes are recomputed
    /// from them on every bitmap rebuild.
    /// </summary>
    private int initHourLeft;
    private int firstHourLeft;
    private int initHourTop;
    private int initDayLeft;
    private int initDayTop;
    private int firstDayTop;
    private int initDHourLeft, firstDMinLeft;
    private int initDHourTop, initDMinLeft;
    private int initDMinTop, firstDHourTop;
    private int gridDColumnWidth;
    private int gridDRowHeight;
    private int gridColumnWidth;
    private int gridRowHeight;
    /// <summary>
    /// Seconds per pixel of the month grid. It is 0 until that grid's bitmap is first built.
    /// </summary>
    double secondPerPixel;
    /// <summary>
    /// Seconds per pixel of the day grid, set when the day grid bitmap is built. Day-scale bar
    /// positions and widths are divided by it.
    /// </summary>
    double secondPerPixelD;
    /// <summary>
    /// The single file source shared with framePresentController. The grid views, the player and
    /// the refresh code all load their file lists into this one object.
    /// </summary>
    protected SourceStream sourceStream;
    /// <summary>
    /// Interval node chosen by a PlayFiles overload. Load selects it once the controller exists.
    /// </summary>
    private TreeNode initSelectedNode;
    /// <summary>
    /// Last node handled by AfterSelect. It lets AfterSelect ignore a repeated selection and lets
    /// BeforeSelect detect that the player is being left. Clearing it forces the next AfterSelect
    /// to do its full work.
    /// </summary>
    private TreeNode lastSelectedNode;
    /// <summary>
    /// Created in Load, with the preview form's video panel as its first output window. FormClosing
    /// disposes and clears it.
    /// </summary>
    protected FramePresentController framePresentController;
    /// <summary>
    /// Floating owned form that shows the hover preview below a grid bar.
    /// </summary>
    private FramePresentForm presentForm;
    /// <summary>
    /// Bar colour per record type, filled in Load from the back colours of the legend labels.
    /// </summary>
    Dictionary<RecordType, Color> recordTypeColor = new Dictionary<RecordType, Color>();

    /// <summary>
    /// Audio state toggled by the audio button. The rate handler turns it off whenever the play
    /// rate moves away from 1.
    /// </summary>
    private bool  isAudioOn = false;
    /// <summary>
    /// Rate chosen on the rate scale. The audio button is enabled only while this is 1.
    /// </summary>
    private double                playRate = 1;

    /// <summary>
    /// Elapsed runs on a thread-pool thread, so its handler reaches the tree only through Invoke.
    /// </summary>
    private System.Timers.Timer timeIntervalListUpdateTimer;
    /// <summary>
    /// UI context captured in Load. LoadChannelsList uses it to send the empty-archive message.
    /// </summary>
    private SynchronizationContext syncContext;
    /// <summary>
    /// True while the user holds the mouse button down on the player's time scale.
    /// BeforeNextFramePresented leaves the scale alone during that time.
    /// </summary>
    protected bool isMonoTimeScaleMoved;

    /// <summary>
    /// Copied to the controller in Load, so it must be set before the form is first shown.
    /// </summary>
    public AudioDeviceInfo        AudioRenderDevice { get; set; }

    public Peldatro.RecordStorage.RecordStorage RecordStorage
    {
      get { return recordStorage; }
    }

    /// <summary>
    /// Interval node most recently opened in the player. AfterSelect compares its device with the
    /// new node's device to decide whether zoom is switched off.
    /// </summary>
    private TreeNode monoPlayerCurrentNode = null;


    /// <summary>
    /// Read and reset by the next interval selection. While it is true, that selection passes false
    /// as the last argument of SetPresentTime.
    /// </summary>
    private bool isAutoSetNextMonoPlayerInterval = false;
    /// <summary>
    /// Optional time limit from PlayFiles; null means no limit. LoadDayList and
    /// LoadTimeIntervalList narrow their queries to it.
    /// </summary>
    private TimeSpanBound timeScope;
    /// <summary>
    /// Channels given to PlayFiles. Null makes LoadChannelsList list every channel found in
    /// storage.
    /// </summary>
    private List<ChannelsListItem> channelList;

    /// <summary>
    /// Cleared when PlayFiles receives a storage from its caller, so the caller keeps ownership of
    /// that storage.
    /// </summary>
    private bool  isDisposeRecordStorage = true;


    /// <summary>
    /// is the button for minimizing enabled
    /// </summary>
    public bool IsMinimizeEnabled
    {
      get
      {
        return btnMinimize.Enabled;
      }
      set
      {
        btnMinimize.Enabled = value;
      }
    }

    /// <summary>
    /// Is Settings Button is enabled
    /// </summary>
    public bool IsSettingsEnable
    {
      get
      {
        return btnSettings.Enabled;
      }
      set
      {
        btnSettings.Enabled = value;
      }
    }

    /// <summary>
    /// Sets the culture, the branded texts and icons, and reads the settings. The controller,
    /// stream and storage are created later in Load.
    /// </summary>
    public MonthGridPlayerForm()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      try
      {
        // The application culture is set before any resource text is read. A failure is published
        // and the form still opens with default settings.
        Thread.CurrentThread.CurrentUICulture =
          Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
        // The designer texts of the form and the tray icon contain a format placeholder that
        // receives the trade mark.
        this.Icon = OEMResources.Items.FormIcon;
        this.Text = string.Format(this.Text, OEMResources.Items.TradeMark);
        this.notifyIcon.Text = string.Format(this.notifyIcon.Text, OEMResources.Items.TradeMark);
        this.notifyIcon.Icon = OEMResources.Items.PlayerIcon;

        // The settings are read here because Load takes the monitor number, the OSD flag and the
        // list-view format from them.
        applicationSettings = new ApplicationSettings();
        applicationSettings.Read();
      }
      catch (Exception ex)
      {
        ExceptionManager.Publish(ex);
      }
      // Called outside the try, so the refresh timer exists even when reading the settings failed.
      this.InitTimer();
    }

    /// <summary>
    /// Creates the tree-refresh timer in a stopped state. Selecting an interval of today starts it,
    /// and BeforeSelect and FormClosing stop it.
    /// </summary>
    private void InitTimer()
    {
      if (timeIntervalListUpdateTimer == null)
      {
        timeIntervalListUpdateTimer = new System.Timers.Timer();
      }

      // The handler is attached once. The timer is started and stopped per selection.
      timeIntervalListUpdateTimer.Interval = 10000;
      timeIntervalListUpdateTimer.Elapsed += timeIntervalListUpdateTimer_Elapsed;

    }

    /// <summary>
    /// Length of the slots that split a day into tree nodes.
    /// </summary>
    private const int timeIntervalMaxLength = 30; // minutes

    /// <summary>
    /// Turns each connection string into a channel item named from its registration address, port
    /// and channel, then hands the list to the main overload. An empty channelScope therefore ends
    /// up meaning every channel.
    /// </summary>
    public void PlayFiles(Peldatro.RecordStorage.RecordStorage recordStorage, TimeSpanBound timeScope, List<ConString> channelScope)
    {
      List<ChannelsListItem> channelList = new List<ChannelsListItem>(channelScope.Count);
      foreach (ConString conString in channelScope)
      {
        ChannelsListItem item = new ChannelsListItem();
        item.conString = conString;
        item.Name = string.Format("{0}:{1} {2}", conString.GetRegistrationIP(), conString.port, conString.channel);
        channelList.Add(item);
      }
      this.PlayFiles(recordStorage, timeScope, channelList);
    }

    /// <summary>
    /// Opens the whole storage with no time limit. The empty list makes the main overload list
    /// every channel.
    /// </summary>
    public void PlayFiles(Peldatro.RecordStorage.RecordStorage recordStorage)
    {
      this.PlayFiles(recordStorage, null, new List<ChannelsListItem>());
    }

    /// <summary>
    /// looking through a set of VideoSourceApp .ts files or AVI files according
    /// to set constraints on time and channels
    /// </summary>
    /// <param name="recordStorage">storage of records</param>
    /// <param name="timeScope">time limits</param>
    /// <param name="channelList">channels list from where the user selects 
    /// a period for viewing</param>
    public void PlayFiles(Peldatro.RecordStorage.RecordStorage recordStorage, TimeSpanBound timeScope, List<ChannelsListItem> channelList)
    {
      // Keeps the given storage and does not dispose it on close. It marks the tree as loaded so
      // Load does not rebuild it. Show triggers Load on the first call.
      isFixedDataSourceMode = true;
      this.recordStorage = recordStorage;
      // A null storage leaves disposal enabled, so the storage that Load creates in its place is
      // disposed on close.
      if (recordStorage != null)
        isDisposeRecordStorage = false;

      this.timeScope = timeScope;
      // An empty list means every channel in storage.
      this.channelList = channelList.Count > 0 ? channelList : null;
      // The stream is created here, so Load keeps it instead of creating its own.
      sourceStream = new SourceStream();
      sourceStream.RecordStorage = recordStorage;

      // The tree is filled before Show. Load therefore finds isFilesLoadComplete already set and
      // does not rebuild it.
      LoadChannelsList();

      isFilesLoadComplete = true;

      // With exactly one channel, the first device node is that channel, and its last month, last
      // day and first interval are opened in advance. The tree sorter is attached only in Load, so
      // "last" here means last added.
      if (channelList != null && (channelList.Count == 1))
      {
        //set only one device for select, else it will slow work 
        TreeNode deviceNode = this.tvDeviceList.Nodes[0];
        // Loads every month and day of the device in one query.
        this.LoadDeviceNodeList(deviceNode.Nodes, (ConString)deviceNode.Tag);
        deviceNode.Expand();
        //the last date in list of month
        if ((deviceNode.Nodes.Count > 0))
        {
          TreeNode dateNode = deviceNode.Nodes[this.tvDeviceList.Nodes[0].Nodes.Count - 1];
          // Reloads that month's days from storage. This replaces the days LoadDeviceNodeList
          // added with fresh nodes that carry placeholder children.
          this.LoadDayList(dateNode.Nodes, (ConString)deviceNode.Tag, (DateTime)dateNode.Tag);
          dateNode.Expand();
          //the last date in list of date
          if ((dateNode.Nodes.Count > 0))
          {
            TreeNode intervalNode = dateNode.Nodes[dateNode.Nodes.Count - 1];
            // Fills the chosen day with its 30-minute intervals, so an interval can be
            // preselected.
            this.LoadTimeIntervalList(intervalNode.Nodes, (ConString)deviceNode.Tag, (DateTime)intervalNode.Tag);
            intervalNode.Expand();
            // Without intervals no node is preselected, and Load leaves the selection empty.
            if (intervalNode.Nodes.Count > 0)
              this.initSelectedNode = intervalNode.Nodes[0];
          }
        }
      }
      Show();
    }

    /// <summary>
    /// display files with the specified file names in the search tree
    /// </summary>
    /// <param name="fileNames">list of the names of the files to display</param>
    public void PlayFiles(List<string> fileNames)
    {
      // Builds the tree from individual files whose names can be parsed. Files that are missing or
      // fail to parse are skipped.
      isFixedDataSourceMode = true;
      // Any failure while building the tree is rethrown below as a PlayerStartException.
      try
      {
        // The columns mirror the storage table. Later lookups use lower-case names, which
        // DataColumnCollection matches without regard to case.
        DataTable files = new DataTable();
        files.Columns.Add("TIMETAG");
        files.Columns.Add("DESTINATION");
        files.Columns.Add("FILENAME");
        files.Columns.Add("FILESIZE");
        files.Columns.Add("DEVICEIP");
        files.Columns.Add("DEVICETYPE");
        files.Columns.Add("MOTIONDETECTION");
        files.Columns.Add("CLOSE_TIMETAG");
        files.Columns.Add("CHANNEL");
        foreach (string fName in fileNames)
        {
          try
          {
            // Constructing a FileInfo for a missing file does not throw, so Exists is checked
            // instead.
            FileInfo fileInfo = new FileInfo(fName);
            if (!fileInfo.Exists)
              continue;
            ConString conString = new ConString();
            string channelName = "";
            DateTime FileTime = DateTime.MinValue;

            // ParseFileName fills the connection string and the start time from the name. Names it
            // cannot parse are skipped.
            if (FrameStream.ParseFileName(fileInfo.FullName, ref conString, ref channelName, ref FileTime))
            {
              TreeNode node = null;
              foreach (TreeNode n in tvDeviceList.Nodes)
              {
                if ((ConString)n.Tag == conString)
                {
                  node = n;
                  break;
                }
              }
              if (node == null)
              {
                // The device title is the registration address, followed by the channel in
                // brackets when the channel is above 0.
                node = new TreeNode(conString.GetRegistrationIP() +
                  (conString.channel > 0 ? " (" + Messages.Channel + " " + conString.channel + ")" : ""));
                node.Tag = conString;
                tvDeviceList.Nodes.Add(node);
              }
              TreeNode monthNode = null;
              // Month nodes are keyed by the first of the month and day nodes by the date, so all
              // files of one day share a node.
              DateTime monthDate = new DateTime(FileTime.Year, FileTime.Month, 1);
              foreach (TreeNode n in node.Nodes)
              {
                if ((DateTime)n.Tag == monthDate)
                {
                  monthNode = n;
                  break;
                }
              }

              if (monthNode == null)
              {
                // Month and day texts are formatted in the current culture, which the constructor
                // set.
                monthNode = new TreeNode(monthDate.ToString("MMMM yyyy"));
                monthNode.Tag = monthDate;
                node.Nodes.Add(monthNode);
              }

              TreeNode dateNode = null;
              DateTime date = FileTime.Date;
              foreach (TreeNode n in monthNode.Nodes)
              {
                if ((DateTime)n.Tag == date)
                {
                  dateNode = n;
                  break;
                }
              }
              if (dateNode == null)
              {
                dateNode = new TreeNode(date.ToString("dd (dddd)"));
                dateNode.Tag = date;
                monthNode.Nodes.Add(dateNode);
              }

              // Creation and last-write times of the file stand for the start and close times of
              // the recording.
              files.Rows.Add(new object[] { fileInfo.CreationTime, fileInfo.DirectoryName, fileInfo.Name,
                fileInfo.Length, conString.GetRegistrationIP(), "", 0, fileInfo.LastWriteTime, conString.channel });
            }
          }
          catch
          {
          }
        }
        // Stops Load from clearing the tree and reloading it from storage.
        isFilesLoadComplete = true;
        // This stream has no RecordStorage. Its file list comes from the table built above.
        sourceStream = new SourceStream();
        if (files.Rows.Count > 0)
        {
          foreach (TreeNode deviceNode in tvDeviceList.Nodes)
          {
            foreach (TreeNode monthNode in deviceNode.Nodes)
            {
              foreach (TreeNode dateNode in monthNode.Nodes)
              {
                // The whole table is passed for every day, and FirstRowIndexForDay picks that
                // day's rows. The rows keep the order of fileNames, so the names should come in
                // time order.
                CreateTimeIntervalNodes(dateNode.Nodes, files, (DateTime)dateNode.Tag);
                // Ends up as the first interval of the last date visited. Its parents are expanded
                // below so it is visible.
                initSelectedNode = dateNode.Nodes[0];
              }
            }
          }
          // Gives the stream the same rows the tree nodes were built from.
          sourceStream.LoadFileList(files);
        }
        if (initSelectedNode != null)
        {
          for (TreeNode node = this.initSelectedNode.Parent; (node != null); node = node.Parent)
          {
            node.Expand();
          }
        }
        Show();
      }
      catch (Exception ex)
      {
        // The first file name goes with the inner exception, or an empty string when the list was
        // empty.
        throw new PlayerStartException((fileNames.Count == 0 ? "" : fileNames[0]), ex);
      }
    }

    private void MonthGridPlayerForm_Load(object sender, System.EventArgs e)
    {
      // Load runs on the UI thread, so this is the context that LoadChannelsList reports through.
      syncContext = SynchronizationContext.Current;

      // The grid area stays hidden until a month or day node is selected.
      this.panMainGrid.Visible = false;
      InitTooltipMessages();
      // Assigning a sorter also sorts the nodes already in the tree.
      this.tvDeviceList.TreeViewNodeSorter = new DeviceListTreeViewSorter();

      // Kept as delegate fields so BeforeNextFramePresented can pass them to Invoke.
      showMessageTextDelegate = ShowMessageText;
      setMessageLocation = SetMessageLocation;

      // Legend colours. Types not listed keep the default label colour. Manual shares the schedule
      // colour and Event shares the sensor colour.
      recordTypeColor.Add(RecordType.Permanent, lbScheduleRecType.BackColor);
      recordTypeColor.Add(RecordType.Input, lbSensorRecType.BackColor);
      recordTypeColor.Add(RecordType.VideoMotionDetected, lbMotionDetectorRecType.BackColor);
      recordTypeColor.Add(RecordType.Schedule, lbScheduleRecType.BackColor);
      recordTypeColor.Add(RecordType.PIRMotionDetected, lbSensorRecType.BackColor);
      recordTypeColor.Add(RecordType.Sensor_Motion, lbSensorAndDetectorRecType.BackColor);
      recordTypeColor.Add(RecordType.AudioDetector, lbAudioDetectorRecType.BackColor);
      recordTypeColor.Add(RecordType.AdvancedMotionDetector, lbOtherDetectorRecType.BackColor);
      recordTypeColor.Add(RecordType.RegionEntrace, lbOtherDetectorRecType.BackColor);
      recordTypeColor.Add(RecordType.RegionExit, lbOtherDetectorRecType.BackColor);
      recordTypeColor.Add(RecordType.MotionTamper, lbOtherDetectorRecType.BackColor);
      recordTypeColor.Add(RecordType.LineCrossing, lbOtherDetectorRecType.BackColor);
      recordTypeColor.Add(RecordType.Loitering, lbOtherDetectorRecType.BackColor);
      recordTypeColor.Add(RecordType.Human, lbOtherDetectorRecType.BackColor);
      recordTypeColor.Add(RecordType.PeopleCountingIn, lbOtherDetectorRecType.BackColor);
      recordTypeColor.Add(RecordType.PeopleCountingOut, lbOtherDetectorRecType.BackColor);
      recordTypeColor.Add(RecordType.PeopleCountingSum, lbOtherDetectorRecType.BackColor);
      recordTypeColor.Add(RecordType.PeopleCountingCapacity, lbOtherDetectorRecType.BackColor);
      recordTypeColor.Add(RecordType.Face, lbOtherDetectorRecType.BackColor);
      recordTypeColor.Add(RecordType.NoFaceMask, lbOtherDetectorRecType.BackColor);
      recordTypeColor.Add(RecordType.HighTemperatureDetector, lbOtherDetectorRecType.BackColor);

      ////filling lists of time label
      foreach (Control control in panGridMonth.Controls)
      {
        // Grid captions are found by name prefix. The lower-cased names are sorted keys, so they
        // must stay two-digit zero-padded for the layout order to hold.
        if (control is Label)
          if (control.Name.Substring(0, 8).ToLower() == "lblhour_")
            hourLabels.Add(((Label)control).Name.ToLower(), (Label)control);
          else if (control.Name.Substring(0, 7).ToLower() == "lblday_")
            dayLabels.Add(((Label)control).Name.ToLower(), (Label)control);
      }
      // The 00 captions give the grid origin before any resizing. Paint adds the width and height
      // remainders to these start values.
      initHourLeft = firstHourLeft = hourLabels[((Label)panGridMonth.Controls["lblHour_00"]).Name.ToLower()].Left;
      initHourTop = hourLabels[((Label)panGridMonth.Controls["lblHour_00"]).Name.ToLower()].Top;
      // Day captions are looked up by their lower-cased keys directly.
      initDayLeft = dayLabels["lblday_01"].Left;
      initDayTop = firstDayTop = dayLabels["lblday_01"].Top;

      ////filling lists of time label
      foreach (Control control in panGridDay.Controls)
      {
        // Same scan for the day grid: hour captions down the left side and five-minute captions
        // along the top.
        if (control is Label && control.Name.Length >= 7)
          if (control.Name.Substring(0, 9).ToLower() == "lbldhour_")
            hourDLabels.Add(((Label)control).Name.ToLower(), (Label)control);
          else if (control.Name.Substring(0, 8).ToLower() == "lbldmin_")
            minuteDLabels.Add(((Label)control).Name.ToLower(), (Label)control);
      }
      // The 00 captions of the day grid give its origin in the same way.
      initDHourLeft = hourDLabels[((Label)panGridDay.Controls["lblDhour_00"]).Name.ToLower()].Left;
      initDHourTop = firstDHourTop = hourDLabels[((Label)panGridDay.Controls["lblDhour_00"]).Name.ToLower()].Top;
      initDMinLeft = firstDMinLeft = minuteDLabels[((Label)panGridDay.Controls["lblDmin_00"]).Name.ToLower()].Left;
      initDMinTop = minuteDLabels[((Label)panGridDay.Controls["lblDmin_00"]).Name.ToLower()].Top;

      //initial setting
      try
      {
        // Runs before the preview form is created, because the preview size below is taken from
        // the form's size after alignment.
        SetControlsAlignment(applicationSettings.MonitorNumber);

        osdOnMenuItem.Enabled = !applicationSettings.OsdOn;
        osdOffMenuItem.Enabled = applicationSettings.OsdOn;

        SetSelectContextMenuItem_TypeCameraListVeiw(applicationSettings.TypeCameraListVeiw);

        // Owned by this form, so it is shown in front of it.
        presentForm = new FramePresentForm();
        presentForm.Owner = this;
        // At most two thirds of the form width and half its height minus 20. A 1920×1080 form
        // gives 1280×520.
        presentForm.MaximumSize = new Size((int)(Width / 3.0 * 2), Height / 2 - 20);
        // Rendering starts in the preview form's panel. AfterSelect and the bar hover handler
        // switch the target with SetPlayWnd.
        framePresentController = new FramePresentController(presentForm.VideoPanel.Handle,
          applicationSettings.MonitorNumber);
        framePresentController.AudioRenderDevice = AudioRenderDevice;
        // FormClosing detaches these three handlers before it disposes the controller.
        framePresentController.BeforeNextFramePresented += new EventHandler<BeforeNextFramePresentedArgs>(BeforeNextFramePresented);
        framePresentController.HighBoundAutoPresentReached +=
          framePresentController_HighBoundAutoPresentReached;
        framePresentController.IsImageCropEnabled = false;
        framePresentController.OverlayResolutionChanged += FramePresentController_OverlayResolutionChanged;
        framePresentController.IsStatisticFormDisplayingEnabled = true;
        // The form field, the controller and the rate scale all start at normal speed.
        playRate = framePresentController.PlayRate = 1;
        rateScale.SetFingerPosition("1");
        // The controller's volume range replaces the designer range of the scale.
        volumeScale.Minimum = framePresentController.VolumeMin;
        volumeScale.Maximum = framePresentController.VolumeMax;
        // Starts at two thirds of the range. For -10000..0 that is about -3333.
        volumeScale.Value = volumeScale.Minimum + (volumeScale.Maximum - volumeScale.Minimum) / 3 * 2;
        framePresentController.Volume = (int)volumeScale.Value;
        // Sound starts off.
        this.SwitchAudio(false);
        framePresentController.IsOsdOn = applicationSettings.OsdOn;
        framePresentController.ParentFormAutoShow = true;
        // Created here only when PlayFiles supplied none, so disposal on close stays enabled.
        if (recordStorage == null)
        {
          recordStorage = new Peldatro.RecordStorage.RecordStorage(applicationSettings.RecordStorageSettings);
        }
        // Only a stream created here gets the ChangeFrameStream handler.
        if (sourceStream == null)
        {
          sourceStream = new SourceStream();
          sourceStream.RecordStorage = this.recordStorage;
          sourceStream.ChangeFrameStream += SourceStream_ChangeFrameStream;
        }
        // One stream feeds both the tree views and the controller.
        framePresentController.SourceStream = sourceStream;
        // Skipped when PlayFiles has already filled the tree.
        if (!isFilesLoadComplete)
          LoadChannelsList();
        // Clearing lastSelectedNode makes the selection below run the full AfterSelect.
        tvDeviceList.SelectedNode = lastSelectedNode = null;
        if (initSelectedNode != null)
          tvDeviceList.SelectedNode = initSelectedNode;
      }
      catch (Exception ex)
      {
        ExceptionManager.Publish(ex);
      }

    }

    /// <summary>
    /// When the stream moves to another file, the stream of the previous file is rewound from -1 to
    /// 0.
    /// </summary>
    private void SourceStream_ChangeFrameStream(object sender, ChangeFrameStreamEventArgs args)
    {
      RepairFrameStreamPosition(((SourceStream)sender).GetFrameStream(args.PreviousFileName));
    }

    /// <summary>
    /// Teardown runs once. The form is hidden first, and handlers are detached before the
    /// controller and stream are disposed, so no callback reaches a half-closed form.
    /// </summary>
    private void MonthGridPlayerForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      if (isFormClosingPending)
        return;
      else
      {
        isFormClosingPending = true;
        Hide();
      }

      try
      {
        // A failure to save is published and teardown goes on. A ThreadAbortException is swallowed
        // without publishing.
        applicationSettings.Write();
      }
      catch (ThreadAbortException) { }
      catch (Exception ex)
      {
        ExceptionManager.Publish(ex);
      }

      if (timeIntervalListUpdateTimer != null)
      {
        // Stopping and disposing the timer ends the 10-second tree refresh.
        timeIntervalListUpdateTimer.Stop();
        timeIntervalListUpdateTimer.Dispose();
      }

      if (framePresentController != null)
      {
        try
        {
          framePresentController.BeforeNextFramePresented
            -= new EventHandler<BeforeNextFramePresentedArgs>(BeforeNextFramePresented);
          framePresentController.HighBoundAutoPresentReached
            -= new FramePresentController.HighBoundAutoPresentReachedDelegate(framePresentController_HighBoundAutoPresentReached);
          framePresentController.OverlayResolutionChanged -= FramePresentController_OverlayResolutionChanged;
          // Errors while disposing are ignored, and the field is cleared in finally in every case.
          framePresentController.Dispose();
        }
        catch { }
        finally
        {
          framePresentController = null;
        }
      }

      // Same lock as Paint, which may be drawing the bitmap.
      if (panGridBitmap != null)
      {
        lock (panGridBitmapLocking)
        {
          panGridBitmap.Dispose();
          panGridBitmap = null;
        }
      }

      // Only the reference is dropped. The preview form is owned by this form.
      if (presentForm != null)
        presentForm = null;

      if (sourceStream != null)
      {
        try
        {
          // Same pattern as the controller: detach, dispose, ignore errors, clear the field.
          sourceStream.ChangeFrameStream -= SourceStream_ChangeFrameStream;
          sourceStream.Dispose();
        }
        catch { }
        finally
        {
          sourceStream = null;
        }
      }

      // Only storage this form created is disposed.
      if (recordStorage != null && isDisposeRecordStorage)
      {
        try
        {
          recordStorage.Dispose();
        }
        catch { }
        finally
        {
          recordStorage = null;
        }
      }

      // Raises FormClosed with FormOwnerClosing as the reason, whatever started the close.
      base.OnFormClosed(new FormClosedEventArgs(System.Windows.Forms.CloseReason.FormOwnerClosing));
    }

    /// <summary>
    /// -1 means the primary screen, and an unknown index falls back to screen 0. It returns at once
    /// when the form already fills the screen.
    /// </summary>
    private void SetControlsAlignment(int monitorNumber)
    {
      // Index -1 selects the primary screen. Any other index is looked up among the screens.
      Screen targetScreen = monitorNumber == -1 ? Screen.PrimaryScreen : ToolsClass.GetScreenFromIndex(monitorNumber);
      // монитор не найден, исп. главный
      if (targetScreen == null)
        targetScreen = ToolsClass.GetScreenFromIndex(0);

      if ((this.Left == targetScreen.Bounds.Left) && (this.Top == targetScreen.Bounds.Top) &&
        (this.Width == targetScreen.Bounds.Width) && (this.Height == targetScreen.Bounds.Height))
        return;

      // Keeps the gap between the video panel and the time scale when the form grows.
      int monoTimeScaleTopDelta = this.monoTimeScale.Top - this.monoVideoPanel.Bottom;

      // The form takes the whole bounds of the target screen. The designer sets FormBorderStyle to
      // None, so there is no frame around it.
      this.Size = new System.Drawing.Size(targetScreen.Bounds.Width, targetScreen.Bounds.Height);
      this.Location = new System.Drawing.Point(targetScreen.Bounds.Left, targetScreen.Bounds.Top);

      this.monoTimeScale.Top = this.monoVideoPanel.Bottom + monoTimeScaleTopDelta;

      this.monoTimeScale.BorderStyle = BorderStyle.None;

      // The gap between the two step buttons is measured before any button moves.
      int space = btnStepForward.Left - btnStepBackward.Right;
      // Centres the group from play to step-forward between the volume scale and the speed button.
      // The step buttons keep their original spacing.
      this.btnPause.Left = this.btnPlayForward.Left = volumeScale.Right 
        + (btnSpeed.Left - volumeScale.Right - (btnStepForward.Right - btnPlayForward.Left)) / 2;
      this.btnStepBackward.Left = btnPlayForward.Right + space;
      this.btnStepForward.Left = btnStepBackward.Right + space;


      // The left button row is laid out again for the new size.
      SetHorisontalControlsAlignment();
    }

    /// <summary>
    /// Replaces the designer tooltips with texts from Messages, so they follow the culture set in
    /// the constructor.
    /// </summary>
    private void InitTooltipMessages()
    {

      mainToolTip.SetToolTip(btnAudio, Messages.btnAudio_Tooltip);
      mainToolTip.SetToolTip(btnCapture, Messages.btnCapture_Tooltip);
      mainToolTip.SetToolTip(btnExit, Messages.btnExit_Tooltip);
      mainToolTip.SetToolTip(btnMinimize, Messages.btnMinimize_Tooltip);
      mainToolTip.SetToolTip(btnPause, Messages.btnPause_Tooltip);
      mainToolTip.SetToolTip(btnPlayForward, Messages.btnPlayForward_Tooltip);
      mainToolTip.SetToolTip(btnSave, Messages.btnSave_Tooltip);
      mainToolTip.SetToolTip(btnSettings, Messages.btnSettings_Tooltip);
      mainToolTip.SetToolTip(btnSpeed, Messages.btnSpeed_Tooltip);
      mainToolTip.SetToolTip(btnStepBackward, Messages.btnStepBackward_Tooltip);
      mainToolTip.SetToolTip(btnStepForward, Messages.btnStepForward_Tooltip);
      mainToolTip.SetToolTip(tvDeviceList, Messages.tvDeviceList_Tooltip);

    }

    /// <summary>
    /// Virtual. It runs from SetControlsAlignment and on every grid resize.
    /// </summary>
    protected virtual void SetHorisontalControlsAlignment()
    {
      // Places three equal buttons with equal gaps between capture and save. Capture at 10, save
      // ending at 130 and width 32 give gaps of 12, so settings starts at 54.
      int space = (btnSave.Right - btnCapture.Left - btnSave.Width * 3) / 2;
      btnSettings.Left = btnCapture.Right + space;
    }

    #region PanGrid procedures

    /// <summary>
    /// Builds the month grid (31 day rows by 24 hour columns) once into a cached bitmap and paints
    /// the cache afterwards. Building it also moves the hour and day captions and sets
    /// secondPerPixel, so bars must not be placed before the first paint. The lock is shared with
    /// resize and close, which dispose the bitmap.
    /// </summary>
    private void panGrid_Paint(object sender, PaintEventArgs e)
    {
      lock (panGridBitmapLocking)
      {
        if (this.panGridBitmap == null)
        {
          Panel pan = (Panel)sender;
          // The offsets start again from the designer positions on every rebuild, so a remainder
          // from an earlier size is not added twice.
          firstHourLeft = initHourLeft;
          // Column width is whole pixels. The remainder is added to the left offset so the last
          // column ends 2 px from the right edge. Width 1000 with an offset of 40 gives 958 / 24 =
          // 39 px per column and a remainder of 22, so the offset becomes 62.
          gridColumnWidth = (pan.Width - firstHourLeft - 2) / 24;
          int corr = pan.Width - firstHourLeft - 2 - gridColumnWidth * 24;
          if (corr != 0)
            firstHourLeft += corr;
          firstDayTop = initDayTop;
          // Rows work the same way. Height 700 with a top of 40 gives 658 / 31 = 21 px per row and
          // a remainder of 7, so the first row moves down to 47.
          gridRowHeight = (pan.Height - firstDayTop - 2) / 31;
          corr = pan.Height - firstDayTop - 2 - gridRowHeight * 31;
          if (corr != 0)
            firstDayTop += corr;
          // Centres the hour captions vertically between their designer top and the first grid
          // row.
          int hourTop = initHourTop + (firstDayTop - initHourTop - this.hourLabels["lblhour_00"].Height) / 2;
          int textCorr;
          // The cache matches the panel's display area and is drawn at 0,0.
          this.panGridBitmap = new Bitmap(pan.DisplayRectangle.Width, pan.DisplayRectangle.Height);
          using (Graphics g = Graphics.FromImage(panGridBitmap))
          {
            g.DrawLine(Pens.Black, new Point(initDayLeft, initHourTop),
              new Point(initDayLeft, pan.Height - 2));
            // Each vertical line sits one pixel left of its column, and the caption is centred in
            // the column to its right.
            int corrLeft = this.firstHourLeft - 1;
            // hourLabels is sorted by its zero-padded names, so the captions are laid out from 00
            // to 23 left to right.
            foreach (Label lb in hourLabels.Values)
            {
              g.DrawLine(Pens.Black, new Point(corrLeft, initHourTop),
                new Point(corrLeft, pan.Height - 2));
              textCorr = (gridColumnWidth - lb.Width) / 2;
              lb.Left = corrLeft + textCorr;
              lb.Top = hourTop;
              corrLeft += gridColumnWidth;
            }
            g.DrawLine(Pens.Black, new Point(corrLeft, initHourTop), 
              new Point(corrLeft, pan.Height - 2));
            g.DrawLine(Pens.Black, new Point(initDayLeft, initHourTop), 
              new Point(pan.Width - 2, initHourTop));
            corrLeft = this.firstDayTop;
            // dayLabels is sorted the same way, so day 01 goes to the top row and day 31 to the
            // bottom. Each caption is centred horizontally between the left border and the first
            // column.
            foreach (Label lb in dayLabels.Values)
            {
              g.DrawLine(Pens.Black, new Point(initDayLeft, corrLeft), 
                new Point(pan.Width - 2, corrLeft));
              textCorr = (gridRowHeight - lb.Height) / 2;
              lb.Top = corrLeft + textCorr;
              lb.Left = initDayLeft + (firstHourLeft - initDayLeft - lb.Width) / 2;
              corrLeft += gridRowHeight;
            }
            g.DrawLine(Pens.Black, new Point(initDayLeft, corrLeft), 
              new Point(pan.Width - 2, corrLeft));
          }

          // 86400 s spread over 24 columns. With 39 px columns that is 86400 / 936 ≈ 92.3 s per
          // pixel.
          secondPerPixel = durationMilliseconds / 1000.0 / (this.gridColumnWidth * 24);
        }
        // Every paint copies the cached image. Only the first paint after a resize or close
        // rebuilds it.
        e.Graphics.DrawImage(this.panGridBitmap, new Point(0, 0));
      }
    }


    /// <summary>
    /// Serves both grids. Both cached images are dropped, so each is rebuilt at the new size on its
    /// next paint.
    /// </summary>
    private void panGrid_Resize(object sender, EventArgs e)
    {
      lock (panGridBitmapLocking)
      {
        if (this.panGridBitmap != null)
        {
          this.panGridBitmap.Dispose();
          this.panGridBitmap = null;
        }

        if (this.panGridDBitmap != null)
        {
          this.panGridDBitmap.Dispose();
          this.panGridDBitmap = null;
        }
      }

      SetHorisontalControlsAlignment();

      // Bars were placed in pixels of the old layout, so they are removed from the panel that was
      // resized.
      this.RemoveTimeIntervalLabels((Control)sender);
      this.lastSelectedNode = null;
      // For a month or day node the bars are drawn again. For an interval node the player is
      // reloaded and playback restarts at the interval start.
      this.tvDeviceList_AfterSelect(this.tvDeviceList,
        new TreeViewEventArgs(this.tvDeviceList.SelectedNode));
    }

    /// <summary>
    /// Lazily fills a node whose only child is the empty placeholder. Device nodes get months,
    /// month nodes get days, and day nodes get 30-minute intervals. Nodes that were already filled
    /// return at once.
    /// </summary>
    void tvDeviceList_BeforeExpand(object sender, TreeViewCancelEventArgs e)
    {
      TreeView tree = (TreeView)sender;
      try
      {
        if (e.Node.Nodes[0].Text != String.Empty)
        {
          return;
        }

        // A placeholder is an only child with empty text.
        if ((e.Node.Nodes == null) || (e.Node.Nodes.Count == 0) || (e.Node.Nodes[0].Text == String.Empty))
        {
          Cursor oldMouseIcon = this.Cursor;
          this.Cursor = Cursors.WaitCursor;
          // DoEvents lets the wait cursor appear before the query, which may be slow.
          System.Windows.Forms.Application.DoEvents();

          tree.BeginUpdate();
          // Device nodes are recognised by their ConString tag. Month nodes are level 1 and day
          // nodes level 2.
          if (e.Node.Tag is ConString)
              LoadDeviceNodeList(e.Node.Nodes, (ConString)e.Node.Tag);
          else if ((e.Node.Level == 1) && !isTimeLableDoubleClickProcessing)
              LoadDayList(e.Node.Nodes, (ConString)e.Node.Parent.Tag, (DateTime)e.Node.Tag);
          else if (e.Node.Level == 2)
              LoadTimeIntervalList(e.Node.Nodes, (ConString)e.Node.Parent.Parent.Tag, (DateTime)e.Node.Tag);
          tree.EndUpdate();
          this.Cursor = oldMouseIcon;
          System.Windows.Forms.Application.DoEvents();
        }
      }
      catch (Exception ex)
      {
        // Errors are published wrapped in a LoadChildrenNodesException.
        ExceptionManager.Publish(
          new LoadChildrenNodesException(ex));
      }
      finally
      {
        // Expanding also selects the node, so the grid follows the expanded node.
        if (tree.SelectedNode != e.Node)
          tree.SelectedNode = e.Node;
      }
    }

    /// <summary>
    /// Bars must be removed from the panel they were added to, so callers pass either the visible
    /// grid or the resized panel. Layout is suspended while the controls are removed.
    /// </summary>
    private void RemoveTimeIntervalLabels(Control labelParent)
    {
      if (this.timeIntervalLabels.Count > 0)
      {
        labelParent.SuspendLayout();
        foreach (TimeIntervalLabel lb in this.timeIntervalLabels)
        {
          labelParent.Controls.Remove(lb);
          lb.MouseMove -= this.TimeSpan_MouseMove;
          lb.MouseEnter -= this.TimeSpan_MouseEnter;
          lb.MouseLeave -= this.TimeSpan_MouseLeave;
          lb.MouseDoubleClick -= this.TimeSpan_MouseDoubleClick;

          lb.Dispose();
        }
        this.timeIntervalLabels.Clear();
        labelParent.ResumeLayout(false);
      }
    }

    /// <summary>
    /// The bars belong to the grid being left and are removed before the next grid is drawn.
    /// Leaving a player node pauses playback and stops the refresh timer.
    /// </summary>
    private void tvDeviceList_BeforeSelect(object sender, TreeViewCancelEventArgs e)
    {
      if (this.panGridMonth.Visible)
        this.RemoveTimeIntervalLabels(this.panGridMonth);
      else
        this.RemoveTimeIntervalLabels(this.panGridDay);

      // Level 3 means the player was showing an interval.
      if ((this.lastSelectedNode != null) && (this.lastSelectedNode.Level == 3))
      {
        this.AutoPresentPause();
        lblCurrentTime.Text = "";
        if (this.framePresentController != null && framePresentController.IsZoomAccessible)
        {
          framePresentController.IsZoomAccessible = false;
        }
        // The refresh timer runs only while an interval of today is open.
        this.timeIntervalListUpdateTimer.Stop();
      }
    }

    /// <summary>
    /// Tree levels: 0 device (ConString), 1 month and 2 day (DateTime), 3 interval (TimeSpanBound).
    /// Level 3 shows the player. Levels 1 and 2 draw the month or day grid. Level 0 only loads the
    /// device's file list.
    /// </summary>
    private void tvDeviceList_AfterSelect(object sender, TreeViewEventArgs e)
    {
      try
      {
        // Reselecting the same node does nothing. Resize clears lastSelectedNode to force a
        // redraw.
        if (e.Node == this.lastSelectedNode)
        {
          return;
        }

        // Recorded before any other work, so an exception further down still marks the node as
        // handled.
        this.lastSelectedNode = e.Node;
        if (e.Node.Level == 3)
        {
          // Only the player panel is visible for an interval, and capture and save are enabled
          // only there.
          this.panMonoPlayer.Visible = true;
          this.panMainGrid.Visible = false;
          this.panGridMonth.Visible = false;
          this.panGridDay.Visible = false;
          this.btnCapture.Enabled = btnSave.Enabled = true;
          //выбрано реальное видео
          this.sourceStream.LoadFileList(
            ((ConString)e.Node.Parent.Parent.Parent.Tag).GetRegistrationIP(),
            (int)((ConString)e.Node.Parent.Parent.Parent.Tag).channel,
            (DateTime)e.Node.Parent.Parent.Tag,
            ((ConString)e.Node.Parent.Parent.Parent.Tag).port);
          // Zoom is switched off when the player moves to another device.
          if (monoPlayerCurrentNode != null
            && monoPlayerCurrentNode.Parent.Parent.Parent.Tag != e.Node.Parent.Parent.Parent.Tag)
            if (framePresentController.IsZoomAccessible)
              framePresentController.IsZoomAccessible = false;
          // Kept for the device comparison on the next interval selection and for
          // SetMonoPlayerInterval.
          monoPlayerCurrentNode = e.Node;
          TimeSpanBound ts = (TimeSpanBound)monoPlayerCurrentNode.Tag;
          if (framePresentController != null)
          {
            // Presentation starts at the interval's lower bound, with the interval as its bounds.
            this.framePresentController.SetPresentTime(ts.lowBound, ts,
              !isAutoSetNextMonoPlayerInterval);
            this.isAutoSetNextMonoPlayerInterval = false;
            // Output moves from the preview form to the player panel.
            this.framePresentController.SetPlayWnd(this.monoVideoPanel.Handle);
            this.framePresentController.Visible = true;
          }
          if ((this.sourceStream != null) && (this.sourceStream.Files != null))
            this.monoTimeScale.Fill(this.sourceStream.GetTimeSpanBounds(ts));
          // The file list loaded here covers the whole day of the interval.
          if (this.monoTimeScale.DurationMilliseconds >= 0)
            this.lblMonoPlayerTotalTime.Text =
              new DateTime(0).AddMilliseconds(this.monoTimeScale.DurationMilliseconds).ToString("HH:mm:ss");

          lblCurrentTime.Text = ts.lowBound.ToString("dd MMMM yyyy HH:mm:ss");
          this.AutoPresentStart();
          // Only today's recordings can still grow, so only then is the tree refreshed.
          if (ts.lowBound.Date == DateTime.Now.Date)
          {
            // Started only when the interval lies on today's date. BeforeSelect stops it again.
            this.timeIntervalListUpdateTimer.Start();
          }

          // For an interval, the header shows its day node's text.
          this.lblMonth.Text = e.Node.Parent.Text;
        }
        else if (e.Node.Level == 2)
        {
          // Skipped during SelectDateTime, so the day grid is not redrawn while the selection
          // moves on to an interval.
          if (this.isTimeLableDoubleClickProcessing)
          {
            return;
          }

          this.panMainGrid.Visible = true;
          this.panGridDay.Visible = true;
          this.panGridMonth.Visible = false;
          this.panMonoPlayer.Visible = false;
          btnCapture.Enabled = btnSave.Enabled = false;

          if (this.framePresentController != null)
          {
            // Leaving the player returns the controller and the rate scale to normal speed, and
            // playback is paused.
            framePresentController.PlayRate = 1;
          }
          rateScale.Value = "1";
          this.AutoPresentPause();

          this.lblMonth.Text = e.Node.Text;

          DateTime day = (DateTime)e.Node.Tag;

          // The device is the grandparent of a day node.
          ConString deviceId = ((ConString)e.Node.Parent.Parent.Tag);

          // The day ends one tick before the next midnight.
          this.ShowDeviceTimeSpan(deviceId,
            new TimeSpanBound(day, day.AddDays(1).Subtract(new TimeSpan(1))));
        }
        else
        {
          this.panMainGrid.Visible = true;
          this.panGridDay.Visible = false;
          this.panGridMonth.Visible = true;
          this.panMonoPlayer.Visible = false;
          btnCapture.Enabled = btnSave.Enabled = false;

          if (this.framePresentController != null)
          {
            framePresentController.PlayRate = 1;
          }
          rateScale.Value = "1";
          this.AutoPresentPause();

          // A device node shows the month grid without bars. Its whole file list is loaded into
          // the stream.
          if (e.Node.Tag is ConString)
          {
            this.lblMonth.Text = e.Node.Text;
            Cursor oldMouseIcon = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            System.Windows.Forms.Application.DoEvents();
            ConString conString = (ConString)e.Node.Tag;
            // MinValue to MaxValue asks for every file of the device.
            this.sourceStream.LoadFileList(
              conString.GetRegistrationIP(), (int)conString.channel,
              new TimeSpanBound(DateTime.MinValue, DateTime.MaxValue), conString.port);
            this.Cursor = oldMouseIcon;
            System.Windows.Forms.Application.DoEvents();
          }
          else if (e.Node.Level == 1)
          {
            this.lblMonth.Text = e.Node.Text;
            DateTime day = (DateTime)e.Node.Tag;

            // A month node may be tagged with any day of the month (LoadDeviceNodeList uses the
            // first file's date), so this moves it to day 1.
            DateTime dayBegin = new DateTime(day.Year, day.Month, 1);

            ConString deviceId = ((ConString)e.Node.Parent.Tag);

            // The month runs from its first day to one tick before the first of the next month. A
            // 30-day month therefore ends at 23:59:59.9999999 on day 30.
            this.ShowDeviceTimeSpan(deviceId,
              new TimeSpanBound(dayBegin, dayBegin.AddMonths(1).Subtract(new TimeSpan(1))));
          }     
        }
      }
      catch (Exception ex)
      {
        ExceptionManager.Publish(ex);
      }
    }

    /// <summary>
    /// Moves the selection back to the interval last played. Before any interval has been played it
    /// does nothing.
    /// </summary>
    private void SetMonoPlayerInterval()
    {
      if (this.monoPlayerCurrentNode != null)
      {
        this.tvDeviceList.Select();
        this.tvDeviceList.SelectedNode = this.monoPlayerCurrentNode;
      }
    }

    /// <summary>
    /// create a set of TimeIntervalLabels for one period
    /// </summary>
    /// <param name="conString">device identifier</param> 
    /// <param name="interval">period to display</param>
    private void ShowDeviceTimeSpan(ConString conString, TimeSpanBound interval)
    {
      // Draws one coloured bar per run of recordings. Consecutive files join a run when the next
      // one starts less than two month-grid pixels after the run ends, is on the same date and has
      // the same record type. Each run is clipped to the requested interval before drawing.
      Cursor oldMouseIcon = this.Cursor;
      // Wait cursor during the query. DoEvents lets it show.
      this.Cursor = Cursors.WaitCursor;
      System.Windows.Forms.Application.DoEvents();
      // The stream's file list is loaded for the requested span of this device.
      this.sourceStream.LoadFileList(conString.GetRegistrationIP(), 
        (int)conString.channel, interval, conString.port);
      // The day interval ends one tick before the next midnight, so it is just under one day long.
      // A month interval is at least 28 days, so it uses the month grid.
      bool isDayScale = interval.TotalDays < 1;
      // No files means no bars; only the cursor is restored.
      if (this.sourceStream.Files.Count > 0)
      {
        // Two pixels of the month scale, even when the day grid is drawn. With about 92.3 s per
        // pixel this is about 185 s, so a file starting three minutes after the previous one
        // closes joins it. Until the month grid has been painted secondPerPixel is 0, and only a
        // file that starts before the previous one closes is joined.
        double tolerance = secondPerPixel * 2;
        // The first file opens the first run. The loop below skips it by reference.
        RecordFileInfo firstFileProperty = this.sourceStream.Files.RecordFiles.First();
        DateTime FileTime = Convert.ToDateTime(firstFileProperty.Timetag);
        DateTime prevFileCloseTime = Convert.ToDateTime(firstFileProperty.CloseTimetag);
        TimeSpanBound continuousInterval = new TimeSpanBound(FileTime, prevFileCloseTime);
        RecordType recordType = firstFileProperty.RecordType;
        // Merge trace with a 185 s tolerance: a run ends at 10:20 and the next file starts at
        // 10:22 on the same date with the same type. 120 s is below 185, so the run grows to that
        // file's close. A file starting at 10:25 gives 300 s and opens a new bar instead.
        foreach (RecordFileInfo fileProperty in this.sourceStream.Files.RecordFiles)
        {
          if (fileProperty != firstFileProperty)
          {
            FileTime = fileProperty.Timetag;
            prevFileCloseTime = fileProperty.CloseTimetag;
            RecordType newRecordType = fileProperty.RecordType;
            // A negative difference (overlap) also passes the tolerance test. A change of date or
            // record type always starts a new bar, so each bar has one colour and stays on one
            // row.
            if ((FileTime - continuousInterval.highBound).TotalSeconds < tolerance
              && DateTime.Compare(continuousInterval.highBound.Date, FileTime.Date) == 0
              && recordType == newRecordType)
            {
              continuousInterval.highBound = prevFileCloseTime;
            }
            else
            {
              // Clipping keeps a file that began before the span, or runs past it, inside the
              // grid.
              if (continuousInterval.lowBound < interval.lowBound)
                continuousInterval.lowBound = interval.lowBound;
              if (continuousInterval.highBound > interval.highBound)
                continuousInterval.highBound = interval.highBound;
              this.CreateContinuousTimePeriodLabel(
                continuousInterval.lowBound, continuousInterval.highBound, recordType, isDayScale);
              // The file that broke the run opens the next run.
              continuousInterval.lowBound = FileTime;
              recordType = newRecordType;
              continuousInterval.highBound = prevFileCloseTime;
            }
          }
        }
        // The last run is drawn after the loop, with the same clipping.
        if (continuousInterval.lowBound < interval.lowBound)
          continuousInterval.lowBound = interval.lowBound;
        if (continuousInterval.highBound > interval.highBound)
          continuousInterval.highBound = interval.highBound;
        this.CreateContinuousTimePeriodLabel(
          continuousInterval.lowBound, continuousInterval.highBound, recordType, isDayScale);
      }
      this.Cursor = oldMouseIcon;
      System.Windows.Forms.Application.DoEvents();
    }

    /// <summary>
    /// Day scale: the span is cut at every hour, because each row of the day grid is one hour.
    /// Month scale: the span is cut at every midnight, because each row of the month grid is one
    /// day. A piece narrower than one pixel gets no label, but the loop still moves past it.
    /// </summary>
    private void CreateContinuousTimePeriodLabel(DateTime lowBound, DateTime highBound, 
      RecordType recordType, bool isDayScale)
    {
      int width = 0;
      DateTime labelStart = lowBound;
      DateTime labelEnd = highBound;
      if (isDayScale)
      {
        // Each pass draws at most one piece and moves labelStart past it. The loop ends once the
        // start passes highBound.
        while (labelStart <= labelEnd)
        {
          // Ends the piece at hh:59:59 of the start hour. For 10:20:15–12:05:00 the pieces are
          // 10:20:15–10:59:59, 11:00:00–11:59:59 and 12:00:00–12:05:00.
          if (labelEnd.Hour != labelStart.Hour)
          {
            DateTime DT = labelStart.AddHours(1);
            labelEnd = DT.Subtract(
              new TimeSpan(0, labelStart.Minute, labelStart.Second + 1));
          }
          // Truncated to whole pixels. With 4.76 s per pixel, 10:20:15–10:59:59 (2384 s) is 500 px
          // wide.
          width = (int)((labelEnd - labelStart).TotalSeconds / secondPerPixelD);
          // Pieces narrower than one pixel are skipped.
          if (width > 0)
          {
            TimeIntervalLabel lb = new TimeIntervalLabel(labelStart, labelEnd);
            // Record types missing from the colour table keep the label's default back colour.
            if (recordTypeColor.ContainsKey(recordType))
              lb.BackColor = recordTypeColor[recordType];
            // Left is the offset within the hour. 10:20:15 is 1215 s into its hour, so at 4.76 s
            // per pixel the bar starts about 255 px right of the first column.
            lb.Left = (int)(this.firstDMinLeft
              + new TimeSpan(0, labelStart.Minute, labelStart.Second).TotalSeconds / secondPerPixelD);
            lb.Width = width;
            // The height and the +2 on Top leave a 2 px margin above and below the bar within its
            // row.
            lb.Height = gridDRowHeight - 4;
            // The row comes from labelEnd.Hour, which equals the start hour after the cut above.
            lb.Top = this.firstDHourTop + labelEnd.Hour * this.gridDRowHeight + 2;
            // These handlers are detached again in RemoveTimeIntervalLabels before the bar is
            // disposed.
            lb.MouseMove += this.TimeSpan_MouseMove;
            lb.MouseEnter += this.TimeSpan_MouseEnter;
            lb.MouseLeave += this.TimeSpan_MouseLeave;
            lb.MouseDoubleClick += this.TimeSpan_MouseDoubleClick;
            this.mainToolTip.SetToolTip(lb, labelStart.ToString("HH:mm:ss") + " - "
              + labelEnd.ToString("HH:mm:ss"));
            // Kept in the list so the next selection or resize can remove it.
            this.timeIntervalLabels.Add(lb);
            this.panGridDay.Controls.Add(lb);
          }
          // The next piece starts one second after this one, which is exactly the next hour for
          // the cut pieces.
          labelStart = labelEnd.AddSeconds(1);
          // The end is reset, so the next pass cuts again from the full end.
          labelEnd = highBound;
        }
      }
      else
      {
        while (labelStart <= labelEnd)
        {
          if (labelEnd.Date != labelStart.Date)
          {
            DateTime nextDay = labelStart.Date;
            nextDay = nextDay.AddDays(1);
            // One tick before the next midnight, so the piece stays on its own day row.
            labelEnd = nextDay.Subtract(new TimeSpan(1));
          }
          // Width at about 92.3 s per pixel: 08:00 to 20:00 is 43200 s, about 468 px.
          width = (int)((labelEnd - labelStart).TotalSeconds / secondPerPixel);
          if (width > 0)
          {
            TimeIntervalLabel lb = new TimeIntervalLabel(labelStart, labelEnd);
            if (recordTypeColor.ContainsKey(recordType))
              lb.BackColor = recordTypeColor[recordType];
            // Left is the time since midnight: 08:00 is 28800 s, about 312 px right of the first
            // column.
            lb.Left = (int)(this.firstHourLeft
              + ((labelStart - labelStart.Date).TotalSeconds / secondPerPixel));
            lb.Width = width;
            lb.Height = gridRowHeight - 4;
            // Day 1 is the first row.
            lb.Top = this.firstDayTop + (labelEnd.Day - 1) * gridRowHeight + 2;
            lb.MouseMove += this.TimeSpan_MouseMove;
            lb.MouseEnter += this.TimeSpan_MouseEnter;
            lb.MouseLeave += this.TimeSpan_MouseLeave;
            lb.MouseDoubleClick += this.TimeSpan_MouseDoubleClick;
            this.mainToolTip.SetToolTip(lb, labelStart.ToString("HH:mm:ss") + " - "
              + labelEnd.ToString("HH:mm:ss"));
            this.timeIntervalLabels.Add(lb);
            this.panGridMonth.Controls.Add(lb);
          }
          // Two ticks past 23:59:59.9999999 is just after midnight, so the next piece starts on
          // the following day's row.
          labelStart = labelEnd.AddTicks(2);
          labelEnd = highBound;
        }
      }
    }

    #region TimeInterval mouse operation


    /// <summary>
    /// Previews the hovered moment with a window of ±10 s, in the floating form 5 px below the bar,
    /// with the time shown above the bar.
    /// </summary>
    private void TimeSpan_MouseEnter(object sender, System.EventArgs e)
    {
      TimeIntervalLabel lb = (TimeIntervalLabel)sender;
      // The time under the mouse, interpolated over the bar's span.
      DateTime monthTime = lb.CurrentTime;
      this.framePresentController.SetPresentTime(monthTime,
        new TimeSpanBound(monthTime.AddSeconds(-10), monthTime.AddSeconds(10)), true);
      this.lblCurrentTime.Text = monthTime.ToString("dd MMMM yyyy HH:mm:ss");
      if (this.presentForm != null)
      {
        Point controlLocation = new Point(lb.Left, lb.Bottom + 5);
        this.presentForm.TimeLineTop = controlLocation.Y;
        // The preview form's Location is in screen coordinates, so the point is converted from the
        // grid panel.
        this.presentForm.Location = lb.Parent.PointToScreen(controlLocation);
      }
      // Output moves to the preview form's panel.
      this.framePresentController.SetPlayWnd(this.presentForm.VideoPanel.Handle);
      this.framePresentController.Visible = true;
      // The time label sits 2 px above the bar, centred on the marker line.
      this.lblMessage.Top = lb.Top - this.lblMessage.Height - 2;
      this.lblMessage.Text = monthTime.ToString("HH:mm:ss.fff");
      this.lblMessage.Left = lb.FingerPos - this.lblMessage.Width / 2;
      this.lblMessage.Visible = true;
      // Starts presenting from the chosen moment.
      this.framePresentController.Start();
    }

    /// <summary>
    /// Hides the preview and the time label and stops the controller. SelectDateTime also calls it
    /// directly, with a null sender.
    /// </summary>
    private void TimeSpan_MouseLeave(object sender, System.EventArgs e)
    {
      this.framePresentController.Visible
        = this.lblMessage.Visible = false;
      this.framePresentController.Stop();
      lblCurrentTime.Text = "";
    }

    /// <summary>
    /// Only real positions are sought, since CurrentTime is MinValue when the mouse is not over the
    /// label.
    /// </summary>
    private void TimeSpan_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      Application.DoEvents();
      TimeIntervalLabel lb = (TimeIntervalLabel)sender;
      DateTime monthTime = lb.CurrentTime;
      if (monthTime != DateTime.MinValue)
      {
        // Same seek as on entry, done only for a real position.
        this.framePresentController.SetPresentTime(monthTime,
          new TimeSpanBound(monthTime.AddSeconds(-10), monthTime.AddSeconds(10)), true);
        this.lblCurrentTime.Text = monthTime.ToString("dd MMMM yyyy HH:mm:ss");
        this.lblMessage.Text = monthTime.ToString("HH:mm:ss.fff");
        this.lblMessage.Left = lb.FingerPos - this.lblMessage.Width / 2;
      }
    }

    /// <summary>
    /// Opens the interval that contains the time under the mouse and seeks there by key frame.
    /// </summary>
    private void TimeSpan_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      TimeIntervalLabel lb = (TimeIntervalLabel)sender;
      DateTime selectTime = lb.CurrentTime;
      this.SelectDateTime(selectTime, PositionSeekType.KeyFrame);
    }

    /// <summary>
    /// Selects the 30-minute node that contains currentTime under the selected month or day, then
    /// seeks the player there. Returns whether such a node exists.
    /// </summary>
    protected bool SelectDateTime(DateTime currentTime, PositionSeekType seekType)
    {
      TreeNode DayNode = null;
      TreeNode IntNode = null;
      // Only month and day selections are searched. From any other level nothing is found and
      // false is returned.
      if (tvDeviceList.SelectedNode.Level == 1 )
      {
        // Day nodes are matched by their date tag.
        foreach (TreeNode n in tvDeviceList.SelectedNode.Nodes)
        {
          if ((DateTime)n.Tag == currentTime.Date)
          {
            DayNode = n;
            break;
          }
        }
      }
      else if (tvDeviceList.SelectedNode.Level == 2)
      {
        DayNode = tvDeviceList.SelectedNode;
      }
      // Interval bounds count at both ends, so for a time on a shared boundary the first matching
      // node in the collection wins.
      if (DayNode != null)
        foreach (TreeNode n in DayNode.Nodes)
      {
        if (((TimeSpanBound)n.Tag).lowBound <= currentTime
            && ((TimeSpanBound)n.Tag).highBound >= currentTime)
        {
          IntNode = n;
          break;
        }
      }

      if (IntNode != null)
      {
        try
        {
          // Hides the hover preview and stops the controller before switching to the player.
          TimeSpan_MouseLeave(null, EventArgs.Empty);
          // While this flag is set, expanding a month does not rebuild its day list (which would
          // clear the node being selected). BeforeExpand's forced selection of the day node also
          // does not redraw the day grid.
          isTimeLableDoubleClickProcessing = true;
          // Selecting the node raises AfterSelect, which opens the player at the interval start.
          tvDeviceList.SelectedNode = IntNode;
          // The seek has to follow the selection, because AfterSelect has just moved presentation
          // to the interval start.
          framePresentController.SetPresentTime(currentTime, true, seekType);

        }
        finally
        {
          // Cleared in finally, so a failure cannot leave month expansion and day selection
          // blocked.
          isTimeLableDoubleClickProcessing = false;
        }
      }
      return IntNode != null;
    }

    #endregion TimeInterval mouse operation

    /// <summary>
    /// Grids: the hover label shows the presented time and is updated through Invoke. Player: the
    /// time scale follows the frame unless the user is dragging it.
    /// </summary>
    protected virtual void BeforeNextFramePresented(object sender, BeforeNextFramePresentedArgs args)
    {
      // Only video frames move the time displays.
      if (args.Frame.IsVideo)
      {
        if (this.panGridMonth.Visible || this.panGridDay.Visible)
        {
          this.Invoke(this.showMessageTextDelegate);
          // When the label's top is greater than the preview form's top, the label is moved to one
          // month-grid row below the preview's bottom.
          if (this.lblMessage.Top > this.presentForm.Top)
            this.Invoke(this.setMessageLocation, new Point(this.lblMessage.Left,
              this.presentForm.Bottom + this.gridRowHeight));
        }
        else if (this.panMonoPlayer.Visible && !this.isMonoTimeScaleMoved)
        {
          this.monoTimeScale.CurrentAbsoluteTime = (args.Frame).FrameTime;
        }
      }
    }

    /// <summary>
    /// called when the player reaches the bounds that were originally set for it 
    /// in AutoPresent mode
    /// </summary>
    /// <returns>whether an automated reproduction should be continued</returns>
    private bool framePresentController_HighBoundAutoPresentReached()
    {
      // The current stream is rewound from -1 to 0 before playback pauses. Returning false ends
      // automatic playback.
      RepairFrameStreamPosition(framePresentController.SourceStream != null ? 
        framePresentController.SourceStream.GetFrameStream(
          framePresentController.SourceStream.FileName) : null);
      // Pausing also brings back the play button.
      this.AutoPresentPause();
      return false;
    }

    /// <summary>
    /// A null stream is ignored.
    /// </summary>
    private static void RepairFrameStreamPosition(IFrameStream oldStream)
    {
      // Only a position of -1 is reset. Any other position is left unchanged.
      if (oldStream != null && oldStream.StreamPosition == -1)
        oldStream.StreamPosition = 0;
    }

    /// <summary>
    /// Resolution changed handler
    /// </summary>
    private void FramePresentController_OverlayResolutionChanged(object sender,
      VideoResolutionChangeEventArgs args)
    {
      // A null resolution, or one equal to the current one, is ignored.
      if (args.Resolution != null && presentForm.Resolution != args.Resolution)
        presentForm.Resolution = args.Resolution;
    }

    /// <summary>
    /// Runs on the UI thread through Invoke from BeforeNextFramePresented. It shows the
    /// controller's present time with milliseconds.
    /// </summary>
    private void ShowMessageText()
    {
      lblMessage.Text = framePresentController.PresentTime.ToString("HH:mm:ss.fff");
    }

    /// <summary>
    /// Takes the point boxed as object, as Invoke passes it.
    /// </summary>
    private void SetMessageLocation(object location)
    {
      lblMessage.Location = (Point)location;
    }

    /// <summary>
    /// A channel list given to PlayFiles takes precedence over the channels in storage. Every
    /// device node gets a placeholder child for lazy loading.
    /// </summary>
    private void LoadChannelsList()
    {
      tvDeviceList.BeginUpdate();
      // Clearing removes every node and the selection. Children are loaded again on expansion.
      tvDeviceList.Nodes.Clear();
      Cursor oldMouseIcon = this.Cursor;
      try
      {
        this.Cursor = Cursors.WaitCursor;

        if (channelList != null)
        {
          foreach (ChannelsListItem item in channelList)
          {
            // Channel 0 is treated as a device without a channel, in both the key and the title.
            bool hasChannel = item.conString.channel != 0;
            TreeNode deviceNode = tvDeviceList.Nodes.Add(item.conString.CreateDeviceKey(hasChannel),
              item.conString.СreateDeviceTitle(item.Name, hasChannel, applicationSettings.TypeCameraListVeiw));
            deviceNode.Tag = item.conString;
            // The empty placeholder child makes the node expandable and triggers loading in
            // BeforeExpand.
            deviceNode.Nodes.Add(string.Empty);
          }
        }
        else if (this.recordStorage != null)
        {
          // One row per device and channel with recordings.
          DataTable dt = this.recordStorage.GetVideoArchiveChannels(null);
          if (dt != null && dt.Rows.Count > 0)
          {
            Hashtable names = recordStorage.GetChanelNames();
            foreach (DataRow row in dt.Rows)
            {
              // Each row gives address, channel and port. A missing port becomes 0.
              ConString conString = ConStringFactory.FromIpOrUrl(row["Deviceip"].ToString());
              conString.channel = Convert.ToUInt32(row["Channel"]);
              conString.port = row["PORT"] == DBNull.Value ? (ushort)0 : Convert.ToUInt16(row["PORT"]);
              bool hasChannel = conString.channel != 0;
              string namesKey = ConstructKey(conString);
              // The display name falls back to the registration address when the names table has
              // no entry.
              string text = ConstructText(names, conString, namesKey);
              TreeNode deviceNode = tvDeviceList.Nodes.Add(conString.CreateDeviceKey(hasChannel),
                conString.СreateDeviceTitle(text, hasChannel, applicationSettings.TypeCameraListVeiw));
              deviceNode.Tag = conString;
              deviceNode.Nodes.Add(string.Empty);
            }
          }
          else if (syncContext != null)
          {
            // syncContext is set only in Load. Before that, an empty archive gives no message.
            syncContext.Send(
              x => lblCurrentTime.Text = Messages.ChannelListIsEmpty, null);
          }
        }
      }
      finally
      {
        tvDeviceList.EndUpdate();
        this.Cursor = oldMouseIcon;
      }
    }

    /// <summary>
    /// Returns the stored channel name for the key, or the registration address when there is none.
    /// </summary>
    private static string ConstructText(Hashtable names, ConString conString, string namesKey)
    {
      if (!names.ContainsKey(namesKey))
      {
        return conString.GetRegistrationIP();
      }
      return names[namesKey].ToString();
    }

    /// <summary>
    /// Channel names are looked up by IP followed by channel + 1. Channel 0 gives the IP followed
    /// by "1".
    /// </summary>
    private static string ConstructKey(ConString conString)
    {
      return conString.GetRegistrationIP() + (conString.channel + 1).ToString();
    }

    /// <summary>
    /// Lists days with recordings in the month, clipped to timeScope. A month wholly outside
    /// timeScope gets no days.
    /// </summary>
    private void LoadDayList(TreeNodeCollection nodes, ConString conString, DateTime month)
    {
      nodes.Clear();
      if (this.recordStorage != null)
      {
        // A tag of March 1 gives March 1 00:00:00 to March 31 23:59:59.
        TimeSpanBound interval = new TimeSpanBound(month, month.AddMonths(1).AddSeconds(-1));
        if (this.timeScope != null)
        {
          // A month wholly outside timeScope returns with no days. Otherwise each bound is
          // narrowed to the limit.
          if (interval.lowBound > this.timeScope.highBound || interval.highBound < this.timeScope.lowBound)
          {
            return;
          }
          if (this.timeScope.lowBound > interval.lowBound)
          {
            interval.lowBound = this.timeScope.lowBound;
          }
          if (this.timeScope.highBound < interval.highBound)
          {
            interval.highBound = this.timeScope.highBound;
          }
        }
        // One row per day with recordings. Its "day" column becomes the node tag.
        DataTable DT = this.recordStorage.GetVideoArchiveDays("DESC", conString.GetRegistrationIP(),
          (int)conString.channel, interval);
        if (DT != null && DT.Rows.Count > 0)
        {
          foreach (DataRow row in DT.Rows)
          {
            DateTime dt = Convert.ToDateTime(row["day"]);
            TreeNode node = new TreeNode(dt.ToString("dd (dddd)"));
            node.Tag = dt;
            // Each day gets a placeholder, so its intervals load on expansion.
            node.Nodes.Add(String.Empty);
            nodes.Add(node);
          }
        }
      }
    }

    /// <summary>
    /// The day runs to 23:59:59 and is clipped to timeScope.
    /// </summary>
    private void LoadTimeIntervalList(TreeNodeCollection nodes, ConString conString, DateTime day)
    {
      nodes.Clear();
      if (this.recordStorage != null)
      {
        TimeSpanBound interval = new TimeSpanBound(day, day.AddDays(1).AddSeconds(-1));
        if (this.timeScope != null)
        {
          if (interval.lowBound < this.timeScope.lowBound)
          {
            interval.lowBound = this.timeScope.lowBound;
          }
          if (interval.highBound > this.timeScope.highBound)
          {
            interval.highBound = this.timeScope.highBound;
          }
        }
        DataTable dt = this.recordStorage.GetVideoArchive("", "", "", conString.GetRegistrationIP(),
          (int)conString.channel, interval);
        // The day's query result goes straight to CreateTimeIntervalNodes, which also picks up a
        // file that began on the previous day.
        this.CreateTimeIntervalNodes(nodes, dt, day);
      }
    }

    /// <summary>
    /// Builds months and days from every file of the device in one query. Day nodes are filled with
    /// intervals right away, with no placeholder.
    /// </summary>
    private void LoadDeviceNodeList(TreeNodeCollection nodes, ConString conString)
    {
      nodes.Clear();
      if (this.recordStorage != null)
      {
        // Months are looked up by their first day, and days by day of month within their month.
        // Each file either finds its nodes or creates them.
        Dictionary<DateTime, TreeNode> monthNodes = new Dictionary<DateTime, TreeNode>();
        Dictionary<DateTime, Dictionary<int, TreeNode>> dateNodes =
          new Dictionary<DateTime, Dictionary<int, TreeNode>>();
        // One query returns every file of the device on this port, and the rows are used in the
        // order returned.
        DataTable dt = recordStorage.GetVideoArchive("", "", "", conString.GetRegistrationIP(),
          (int)conString.channel, conString.port);
        if (dt != null && dt.Rows.Count > 0)
        {
          foreach (DataRow row in dt.Rows)
          {
            // Only the start time decides which month and day a file belongs to.
            DateTime curFileTime = Convert.ToDateTime(row["timetag"]);
            DateTime curFileCloseTime = Convert.ToDateTime(row["close_timetag"]);
            DateTime monthValue = new DateTime(curFileTime.Year, curFileTime.Month, 1);
            // Months are keyed by their first day, but the node is tagged with the date of its
            // first file.
            if (!dateNodes.ContainsKey(monthValue))
            {
              TreeNode targetMonthNode = new TreeNode(curFileTime.ToString("MMMM yyyy"));
              targetMonthNode.Tag = curFileTime.Date;
              nodes.Add(targetMonthNode);
              dateNodes.Add(monthValue, new Dictionary<int, TreeNode>());
              monthNodes.Add(monthValue, targetMonthNode);
            }
            // A day node is created for the first file of that day, and its intervals are built at
            // once.
            if (!dateNodes[monthValue].ContainsKey(curFileTime.Day))
            {
              TreeNode targetDateNode = new TreeNode(curFileTime.ToString("dd (dddd)"));
              targetDateNode.Tag = curFileTime.Date;
              monthNodes[monthValue].Nodes.Add(targetDateNode);
              dateNodes[monthValue].Add(curFileTime.Day, targetDateNode);
              // CreateTimeIntervalNodes finds the day's rows itself, so the full table is passed.
              CreateTimeIntervalNodes(targetDateNode.Nodes, dt, curFileTime.Date);
            }
          }
        }
      }
    }

    /// <summary>
    /// Splits one day's recordings into tree nodes. Files closer together than one 30-minute slot
    /// boundary are joined into one period, and each period is then cut at 30-minute boundaries.
    /// The scan steps back one row to catch a file that began the day before, clips the period to
    /// [day, day+1), and stops at the first row starting on or after the next midnight, so rows
    /// must be in ascending timetag order.
    /// </summary>
    private void CreateTimeIntervalNodes(TreeNodeCollection nodes, DataTable files, DateTime day)
    {
      // Trace with files 10:00–10:12, 10:25–10:40 and 11:10–11:20. 10:12 and 10:25 both lie in
      // slot 10:00–10:30, so the files join. 10:40 lies in 10:30–11:00 but 11:10 does not, so
      // 10:00–10:40 closes as nodes 10:00–10:30 and 10:30–10:40. 11:10–11:20 then becomes a single
      // node.
      if (files != null && files.Rows.Count > 0)
      {
        int first = FirstRowIndexForDay(files, day);
        DateTime toDay = day.AddDays(1);
        // The first period starts no earlier than midnight, so a file begun the day before is cut
        // at the day start.
        DateTime curBegin = Max(Convert.ToDateTime(files.Rows[first]["timetag"]), day);
        // The period also ends no later than the next midnight.
        DateTime lastFileEnd = Min(Convert.ToDateTime(files.Rows[first]["close_timetag"]), toDay);
        for (int index = first + 1; index < files.Rows.Count; index++)
        {
          DateTime curTimetag = Max(Convert.ToDateTime(files.Rows[index]["timetag"]), day);
          if(curTimetag >= toDay)
            break;
          // The slot that contains the end of the last file, e.g. an end at 10:12 gives
          // 10:00–10:30. A later file that starts inside the same slot continues the current
          // period.
          TimeSpanBound gapInterval = GetIntervalOfDiscretizationUnit(lastFileEnd, timeIntervalMaxLength);
          if (HasGap(lastFileEnd, curTimetag, gapInterval))
          {
            CreateTimeIntervalNodesForFindedPeriod(nodes, curBegin, lastFileEnd);
            // A gap closes the current period, and the new file starts the next one.
            curBegin = curTimetag;
          }
          // The close time is not clipped here. Only the final period end below is limited to
          // midnight.
          lastFileEnd = Convert.ToDateTime(files.Rows[index]["close_timetag"]);
        }
        // The last open period is closed after the loop, ending at the next midnight at the
        // latest.
        CreateTimeIntervalNodesForFindedPeriod(nodes, curBegin,
          Min(lastFileEnd, toDay));
      }
    }

    /// <summary>
    /// The first node runs from the period start to the next 30-minute boundary, then whole slots
    /// follow, and the last node ends at endPeriod. For example, 10:12–11:40 gives 10:12–10:30,
    /// 10:30–11:00, 11:00–11:30 and 11:30–11:40. A period inside one slot gives a single node.
    /// </summary>
    private void CreateTimeIntervalNodesForFindedPeriod(TreeNodeCollection nodes, DateTime beginPeriod, DateTime endPeriod)
    {
      DateTime curEnd = RoundToMax(beginPeriod, timeIntervalMaxLength);
      DateTime curBegin = beginPeriod;
      // Each pass emits one piece up to curEnd. The final piece, ending at endPeriod, is added
      // after the loop, so even a zero-length period yields one node.
      while (curEnd < endPeriod)
      {
        this.CreateTimeIntervalNode(nodes, new TimeSpanBound(curBegin, curEnd));
        curBegin = curEnd;
        curEnd = curEnd.AddMinutes(timeIntervalMaxLength);
      }
      this.CreateTimeIntervalNode(nodes, new TimeSpanBound(curBegin, endPeriod));
    }

    /// <summary>
    /// Returns the slot around a time. 10:17 gives 10:00–10:30, and 10:30 gives 10:30–11:00 because
    /// RoundToMax moves a boundary time up a step.
    /// </summary>
    public TimeSpanBound GetIntervalOfDiscretizationUnit(DateTime dateTime, int discretization)
    {
      return new TimeSpanBound(RoundToMin(dateTime, discretization), RoundToMax(dateTime, discretization));
    }

    /// <summary>
    /// Seconds are dropped: 10:17:45 gives 10:00 and 10:30 stays 10:30.
    /// </summary>
    public DateTime RoundToMin(DateTime dateTime, int roundBase)
    {
      // Integer division drops the position inside the slot. 10:17 is 617 minutes, 617 / 30 = 20,
      // and 20 × 30 = 600 minutes, which is 10:00.
      return dateTime.Date.AddMinutes(GetMinuteOfDay(dateTime) / roundBase * roundBase);
    }

    /// <summary>
    /// Seconds are dropped, and a time already on a boundary moves up a whole step: 10:17 gives
    /// 10:30, and 10:30 gives 11:00. A time in the last slot of the day lands on the next midnight.
    /// </summary>
    public DateTime RoundToMax(DateTime dateTime, int roundBase)
    {
      return dateTime.Date.AddMinutes(((GetMinuteOfDay(dateTime) / roundBase) + 1) * roundBase);
    }

    /// <summary>
    /// A gap exists only when nextStart is later than previousEnd and the two do not both fall in the
    /// ignore interval. A file ending at 10:12 followed by one at 10:25 is no gap (both in
    /// 10:00–10:30). A file ending at 10:25 followed by one at 10:40 is a gap, so a new period
    /// starts at 10:40. Overlapping or touching files are never a gap.
    /// </summary>
    public bool HasGap(DateTime previousEnd, DateTime nextStart, TimeSpanBound ignoreGapInterval)
    {
      if(ignoreGapInterval == null)
        throw new ArgumentNullException("ignoreGapInterval");
      return nextStart > previousEnd && (!ignoreGapInterval.Contains(previousEnd) || !ignoreGapInterval.Contains(nextStart));
    }

    DateTime Min(DateTime one, DateTime two)
    {
      return one < two ? one : two;
    }

    DateTime Max(DateTime one, DateTime two)
    {
      return one > two ? one : two;
    }

    /// <summary>
    /// Minutes since midnight, from 0 to 1439. Seconds and smaller parts are ignored.
    /// </summary>
    int GetMinuteOfDay(DateTime currentFileTime)
    {
      return currentFileTime.Hour * 60 + currentFileTime.Minute;
    }

    /// <summary>
    /// Returns the index of the first row that starts on or after day. It returns the row before
    /// that instead when that row closes on or after day, so a file recorded across midnight is
    /// included. It returns -1 when no row starts on or after day.
    /// </summary>
    int FirstRowIndexForDay(DataTable files, DateTime day)
    {
      int firstFile = -1;
      // Linear scan. The first row whose start date is on or after the day wins.
      for (int index = 0; index < files.Rows.Count; index++)
        if (Convert.ToDateTime(files.Rows[index]["timetag"]).Date >= day)
        {
          firstFile = index;
          break;
        }
      // A row with no close time is not stepped back to.
      if (firstFile > 0 && !(files.Rows[firstFile - 1]["close_timetag"] is DBNull))
        if (Convert.ToDateTime(files.Rows[firstFile - 1]["close_timetag"]).Date >= day)
          firstFile--;
      return firstFile;
    }

    /// <summary>
    /// Returns the node, so UpdateTreeView can keep extending the newest one.
    /// </summary>
    private TreeNode CreateTimeIntervalNode(
      TreeNodeCollection nodes, TimeSpanBound bounds)
    {
      // The text is the start time in the culture's short time format, followed by the bounds' own
      // text.
      TreeNode node = new TreeNode(bounds.lowBound.ToShortTimeString() + " (" + bounds.ToString() + ")");
      node.Tag = bounds;
      nodes.Add(node);
      return node;
    }

    private void monoTimeScale_CurrentTimeChanged(object sender, DateTime currentTime)
    {
      // Seeks only on a real change, which avoids a seek for the time scale's own update.
      if (this.panMonoPlayer.Visible && currentTime > DateTime.MinValue
        && currentTime != this.framePresentController.PresentTime)
      {
        // Seeks by key frame and repaints the frame at once.
        this.framePresentController.SetPresentTimeWithPaint(currentTime,
          PositionSeekType.KeyFrame);
      }
    }

    /// <summary>
    /// The scale's double value is truncated to the controller's integer volume.
    /// </summary>
    private void volumeScale_FingerPositionChanged(object sender, double value)
    {
      this.framePresentController.Volume = (int)value;
    }

    /// <summary>
    /// Gives focus back to the tree after the mouse is released on the scale, as the player buttons
    /// do.
    /// </summary>
    private void VolumeScale_MouseUp(object sender, MouseEventArgs e)
    {
      tvDeviceList.Focus();
    }

    /// <summary>
    /// Unknown marks leave the rate unchanged. Sound is allowed only at 1x, so any other rate turns
    /// audio off and disables the audio and volume controls.
    /// </summary>
    private void rateScale_DiscretMarkChanged(object scale, string capture)
    {
      // The marks map to rates from 0.25 to 24.
      switch (capture)
      {
        case "1/4":
          playRate = 0.25;
          break;
        case "1/2":
          playRate = 0.5;
          break;
        case "1":
          playRate = 1;
          break;
        case "2":
          playRate = 2;
          break;
        case "4":
          playRate = 4;
          break;
        case "8":
          playRate = 8;
          break;
        case "12":
          playRate = 12;
          break;
        case "24":
          playRate = 24;
          break;
      }
      // The controller may not exist before Load.
      if (this.framePresentController != null)
        this.framePresentController.PlayRate = playRate;
      if (playRate != 1 && isAudioOn)
      {
        isAudioOn = false;
        SwitchAudio(false);
      }
      // The audio button and volume scale are usable at 1x only.
      btnAudio.Enabled = volumeScale.Enabled = playRate == 1;
      tvDeviceList.Focus();
    }

    private void RateScale_MouseUp(object sender, MouseEventArgs e)
    {
      tvDeviceList.Focus();
    }

    /// <summary>
    /// Updates the position labels from the time scale while the player is shown. Errors are
    /// ignored.
    /// </summary>
    private void monoPlayerTimer_Tick(object sender, EventArgs e)
    {
      if (this.panMonoPlayer.Visible)
      {
        try
        {
          // Times are shown by adding milliseconds to DateTime(0): 3 723 000 ms gives 01:02:03.
          // Only HH:mm:ss is printed, so a day or more wraps round.
          double currentMilliseconds = this.monoTimeScale.CurrentTimeMilliseconds;
          if (currentMilliseconds > 0)
            this.lblMonoPlayerCurrentTime.Text =
              new DateTime(0).AddMilliseconds(currentMilliseconds).ToString("HH:mm:ss");
          this.lblMonoPlayerTotalTime.Text =
            new DateTime(0).AddMilliseconds(
            this.monoTimeScale.DurationMilliseconds).ToString("HH:mm:ss");
        }
        catch { }
      }
    }

    /// <summary>
    /// Runs on a thread-pool thread every 10 s, and only while an interval of today is open in the
    /// player. The tree is read and updated through Invoke.
    /// </summary>
    private void timeIntervalListUpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
      // A tick that arrives while the form is hidden or being disposed does nothing.
      if (!this.Visible || this.IsDisposed || this.Disposing)
        return;
      TreeNode curNode = null;
      if (this.tvDeviceList.InvokeRequired)
      {
        // Invoke passes the array to GetSelectedNode and copies the out value back into it.
        object[] invokeArgs = new object[] { curNode };
        this.tvDeviceList.Invoke(
          new GetSelectedTreeViewNodeHandler(this.GetSelectedNode),
          invokeArgs);
        // Invoke writes the out argument of GetSelectedNode back into invokeArgs[0].
        curNode = (TreeNode)invokeArgs[0];
      }
      else
        curNode = this.tvDeviceList.SelectedNode;
      // Only a selected interval shown in the player is refreshed.
      if (this.panMonoPlayer.Visible && (curNode != null) && (curNode.Level == 3)
        && (this.recordStorage != null))
      {
        // The sender is this timer, which is stopped and restarted around the query.
        System.Timers.Timer tm = (System.Timers.Timer)sender;
        // Inside, the node is moved to its last sibling, and the storage is queried from that
        // interval's start up to now.
        try
        {
          // The timer is stopped during the storage query and restarted in finally, so a slow
          // query cannot overlap the next tick.
          tm.Stop();
          //move to node end
          while (curNode.NextNode != null)
            curNode = curNode.NextNode;
          //get last interval
          TimeSpanBound lastInterval = (TimeSpanBound)curNode.Tag;
          //list files for arhive from now fill interval files
          DataTable DT = this.recordStorage.GetVideoArchive("", "", "",
            ((ConString)curNode.Parent.Parent.Parent.Tag).GetRegistrationIP(),
            (int)((ConString)curNode.Parent.Parent.Parent.Tag).channel,
            new TimeSpanBound(lastInterval.lowBound, DateTime.Now));
          // Rows were found, so the tree is changed on the UI thread.
          if (DT != null && DT.Rows.Count > 0)
          {
            if (this.InvokeRequired)
              this.Invoke(
                new UpdateTreeViewHandler(this.UpdateTreeView),
                new object[] { DT, curNode });
            else
              this.UpdateTreeView(DT, curNode);
          }
        }
        catch (Exception ex)
        {
          ExceptionManager.Publish(
            new TimeIntervalListUpdateException(ex));
        }
        finally
        {
          // Restarted even after a failed query, so refreshing goes on.
          tm.Start();
        }
      }
    }

    /// <summary>
    /// Public with an out parameter so it matches GetSelectedTreeViewNodeHandler for Invoke.
    /// </summary>
    public void GetSelectedNode(out TreeNode selectedNode)
    {
      selectedNode = this.tvDeviceList.SelectedNode;
    }

    /// <summary>
    /// method updates tree list
    /// </summary>
    /// <param name="files">a set of files that must be present to existing records</param>
    /// <param name="curNode">the last time interval node</param>
    private void UpdateTreeView(DataTable files, TreeNode curNode)
    {
      // Called every 10 s with the rows recorded since the start of the last interval node of
      // today. It extends that node up to the end of its 30-minute slot, and when recordings run
      // past the slot it adds a new node starting at the slot end.
      TimeSpanBound lastInterval = (TimeSpanBound)curNode.Tag;
      //is there yet a place for the additional elements in the last interval
      DateTime maxdt = lastInterval.lowBound.Date;
      // Finds the 30-minute slot holding the node start by stepping from midnight, e.g. a start at
      // 14:40 gives 14:30–15:00.
      TimeSpanBound maxInterval = new TimeSpanBound(maxdt,
        lastInterval.lowBound.Date.AddMinutes(30));
      // Steps the 30-minute slot forward from midnight until it contains the node start.
      while (maxInterval.lowBound.AddMinutes(30) <= lastInterval.lowBound)
      {
        maxInterval.lowBound = maxInterval.lowBound.AddMinutes(30);
        maxInterval.highBound = maxInterval.lowBound.AddMinutes(30);
      }
      //test whether it is necessary to expand the search tree
      bool isAdded = false;
      // Rows are handled in order. A row can close the current node and open a new one, and later
      // rows are then compared with the new node.
      foreach (DataRow row in files.Rows)
      {
        DateTime min = Convert.ToDateTime(row["timetag"]);
        DateTime max = Convert.ToDateTime(row["close_timetag"]);
        // Only rows closing after the current node end change the tree.
        if (max > lastInterval.highBound)
        {
          isAdded = true;
          if (max <= maxInterval.highBound)
          { // rewriting time in the top node
            // lastInterval is the node's Tag object itself, so raising its high bound also updates
            // the tag that AfterSelect and SelectDateTime read.
            lastInterval.highBound = max;
            curNode.Text = lastInterval.lowBound.ToShortTimeString() + " ("
              + lastInterval.ToString() + ")";
          }
          else
          { // completing time in the top node
            // The current node is closed at the slot end and the new node runs from there to the
            // row's close time. The slot then moves on by 30 minutes for the next row.
            lastInterval.highBound = maxInterval.highBound;
            curNode.Text = lastInterval.lowBound.ToShortTimeString() + " (" 
              + lastInterval.ToString() + ")";
            lastInterval = new TimeSpanBound(maxInterval.highBound, max);
            // The new node goes under the current day when its start date is earlier than that
            // day's date. Otherwise it goes under the day node with its date in the same month,
            // which for a start on the same day is the current day node.
            if (lastInterval.lowBound.Date < ((DateTime)curNode.Parent.Tag).Date)
              curNode = this.CreateTimeIntervalNode(
                curNode.Parent.Nodes, lastInterval);
            else
            {
              // Finds the day node under the month node, or creates one with a placeholder child
              // so it loads on expansion.
              DateTime date = lastInterval.lowBound.Date;
              TreeNode parentNode = null;
              foreach (TreeNode node in curNode.Parent.Parent.Nodes)
              { 
                //looking for parents
                if ((node.Tag != null) && (DateTime)node.Tag == date)
                {
                  parentNode = node;
                  break;
                }
              }
              if (parentNode == null)
              {
                parentNode = new TreeNode((date.ToString("dd (dddd)")));
                parentNode.Tag = date;
                parentNode.Nodes.Add(string.Empty);
                curNode.Parent.Parent.Nodes.Add(parentNode);
              }
              curNode = this.CreateTimeIntervalNode(parentNode.Nodes,
                lastInterval);
            }
            // The slot moves on by 30 minutes to match the new node.
            maxInterval.lowBound = maxInterval.lowBound.AddMinutes(30);
            maxInterval.highBound = maxInterval.lowBound.AddMinutes(30);
          }

        }
      }
      //reload search tree
      if (isAdded)
      {
        // The tree is repainted and pending messages processed before the file list grows.
        curNode.TreeView.Refresh();
        System.Windows.Forms.Application.DoEvents();
        // The new rows are also added to the loaded file list so the time scale shows the grown
        // range of the selected node.
        if (this.sourceStream?.Files != null)
        {
          this.sourceStream.Files.Add(files);
          this.monoTimeScale.Refresh(
            this.sourceStream.Files.GetTimeSpanBounds((TimeSpanBound)tvDeviceList.SelectedNode.Tag));
        }
      }
    }
    #endregion PanGrid procedures

    #region PanGridD procedures

    /// <summary>
    /// Builds the day grid (24 hour rows by 12 five-minute columns) the same way as the month grid.
    /// It sets secondPerPixelD, which day-scale bars depend on.
    /// </summary>
    private void panGridD_Paint(object sender, PaintEventArgs e)
    {
      lock (panGridBitmapLocking)
      {
        if (panGridDBitmap == null)
        {
          Panel pan = (Panel)sender;
          // The offsets restart from the designer positions on each rebuild, as in the month grid.
          firstDMinLeft = initDMinLeft;
          // Width 800 with an offset of 40 gives 758 / 12 = 63 px per column and a remainder of 2.
          gridDColumnWidth = (pan.Width - firstDMinLeft - 2) / 12;
          int corr = pan.Width - firstDMinLeft - 2 - gridDColumnWidth * 12;
          if (corr != 0)
            firstDMinLeft += corr;
          firstDHourTop = initDHourTop;
          // Height 600 with a top of 30 gives 568 / 24 = 23 px per hour row and a remainder of 16,
          // so the first row moves down to 46.
          gridDRowHeight = (pan.Height - firstDHourTop - 2) / 24;
          corr = pan.Height - firstDHourTop - 2 - gridDRowHeight * 24;
          if (corr != 0)
            firstDHourTop += corr;
          // Centres the minute captions between their designer top and the first row.
          int minTop = initDMinTop
            + (firstDHourTop - initDMinTop - this.minuteDLabels["lbldmin_00"].Height) / 2;
          int textCorr;
          panGridDBitmap = new Bitmap(pan.DisplayRectangle.Width, pan.DisplayRectangle.Height);
          using (Graphics g = Graphics.FromImage(panGridDBitmap))
          {
            g.DrawLine(Pens.Black, new Point(initDHourLeft, initDMinTop),
              new Point(initDHourLeft, pan.Height - 2));
            int corrLeft = firstDMinLeft - 1;
            // minuteDLabels is sorted by name, so the captions run from 00 to 55 left to right.
            foreach (Label lb in minuteDLabels.Values)
            {
              g.DrawLine(Pens.Black, new Point(corrLeft, initDMinTop),
                new Point(corrLeft, pan.Height - 2));
              textCorr = (gridDColumnWidth - lb.Width) / 2;
              lb.Left = corrLeft + textCorr;
              lb.Top = minTop;
              corrLeft += gridDColumnWidth;
            }
            g.DrawLine(Pens.Black, new Point(corrLeft, initDMinTop), 
              new Point(corrLeft, pan.Height - 2));
            g.DrawLine(Pens.Black, new Point(initDHourLeft, initDMinTop), 
              new Point(pan.Width - 2, initDMinTop));
            corrLeft = firstDHourTop;
            // Hour captions run from 00 at the top to 23 at the bottom, one per row.
            foreach (Label lb in hourDLabels.Values)
            {
              g.DrawLine(Pens.Black, new Point(initDHourLeft, corrLeft), 
                new Point(pan.Width - 2, corrLeft));
              textCorr = (gridDRowHeight - lb.Height) / 2;
              lb.Top = corrLeft + textCorr;
              lb.Left = initDHourLeft + (firstDMinLeft - initDHourLeft - lb.Width) / 2;
              corrLeft += gridDRowHeight;
            }
            g.DrawLine(Pens.Black, new Point(initDHourLeft, corrLeft), 
              new Point(pan.Width - 2, corrLeft));
          }

          // 3600 s spread over 12 columns. With 63 px columns that is 3600 / 756 ≈ 4.76 s per
          // pixel.
          secondPerPixelD = durationMillisecondsD / 1000.0 / (gridDColumnWidth * 12);
        }
        // Draws the cached day grid.
        e.Graphics.DrawImage(panGridDBitmap, new Point(0, 0));
      }
    }

    /// <summary>
    /// The day panel uses the month panel's handler. The sender tells it which panel's bars to
    /// remove.
    /// </summary>
    private void panGridD_Resize(object sender, EventArgs e)
    {
      panGrid_Resize(sender, e);
    }


    #endregion PanGridD procedures

    #region PanMonoPlayer (Player interface) procedures

    /// <summary>
    /// While paused nothing redraws the panel, so the current frame is presented again.
    /// </summary>
    private void monoVideoPanel_Paint(object sender, PaintEventArgs e)
    {
      if (this.framePresentController.PlayerStatus == VideoSource.PlayerStatus.Pause)
      {
        // Task.Delay(0) has already completed, so the frame is presented again before Paint
        // returns.
        PresentCurrent(0);
      }
    }

    private void btnMinimize_Click(object sender, System.EventArgs e)
    {
      // Playback is paused only while it is running, which the visible pause button shows.
      if (this.framePresentController != null && this.monoVideoPanel.Visible && this.btnPause.Visible)
        this.AutoPresentPause();
      this.Hide();
      // The form is hidden before the tray icon appears, because SetVisibleCore ignores visibility
      // changes while the icon is visible.
      this.notifyIcon.Visible = true;
    }

    private void TrayIconMouseClick(object sender, MouseEventArgs e)
    {
      RestoreFromTray();
    }

    public void RestoreFromTray()
    {
      notifyIcon.Visible = false;
      // A brief TopMost brings the form in front of other windows without keeping it there.
      this.TopMost = true;
      base.Show();
      this.Activate();
      // TopMost is dropped right after activation. A paused player, shown by the visible play
      // button, then presents its last frame again 100 ms later.
      this.TopMost = false;
      //Opening from tray doesn't update the Monoplayer's last played picture
      if (this.framePresentController != null && this.monoVideoPanel.Visible && this.btnPlayForward.Visible)
        this.PresentCurrent(100);
    }

    /// <summary>
    /// async void: the delay lets the form finish showing before the last frame is presented again.
    /// The controller may be gone by then.
    /// </summary>
    private async void PresentCurrent(int delayMs = 0)
    {
      await Task.Delay(delayMs);
      // The null check covers a controller that FormClosing cleared during the delay.
      framePresentController?.PresentCurrent();
    }

    /// <summary>
    /// While the tray icon is shown, every visibility change is ignored, so RestoreFromTray must
    /// hide the icon before showing the form.
    /// </summary>
    protected override void SetVisibleCore(bool value)
    {
      if (!notifyIcon.Visible)
        base.SetVisibleCore(value);
    }

    /// <summary>
    /// Checks exactly one of the three list-format menu items.
    /// </summary>
    private void SetSelectContextMenuItem_TypeCameraListVeiw(DeviceNameDisplayFormat typeCameraListVeiw)
    {
      switch (typeCameraListVeiw)
      {
        case DeviceNameDisplayFormat.IpOnly:
          {
            this.tsOnlyIp.Checked = true;
            this.tsOnlyName.Checked = false;
            this.tsIpAndName.Checked = false;
            break;
          }
        case DeviceNameDisplayFormat.DeviceNameOnly:
          {
            this.tsOnlyIp.Checked = false;
            this.tsOnlyName.Checked = true;
            this.tsIpAndName.Checked = false;
            break;
          }
        case DeviceNameDisplayFormat.DeviceWithIpAndName:
          {
            this.tsOnlyIp.Checked = false;
            this.tsOnlyName.Checked = false;
            this.tsIpAndName.Checked = true;
            break;
          }
        // An unknown format falls back to address only and is published as a
        // DontSupportTypeVeiwException.
        default:
          {
            SetSelectContextMenuItem_TypeCameraListVeiw(DeviceNameDisplayFormat.IpOnly);
            ExceptionManager.Publish(new DontSupportTypeVeiwException());
            break;
          }
      }
    }
    /// <summary>
    /// Wired to the Click of all three items. CheckOnClick toggles the clicked item, so the code
    /// forces exactly one checked item again.
    /// </summary>
    public void rb_CamerasListVeiw_CheckedChanged(object sender, EventArgs e)
    {
      if (sender == this.tsOnlyIp)
      {
        applicationSettings.TypeCameraListVeiw = DeviceNameDisplayFormat.IpOnly;
        this.tsOnlyIp.Checked = true;
        this.tsOnlyName.Checked = this.tsIpAndName.Checked = false;
      }
      else if (sender == this.tsOnlyName)
      {
        applicationSettings.TypeCameraListVeiw = DeviceNameDisplayFormat.DeviceNameOnly;
        this.tsOnlyName.Checked = true;
        this.tsOnlyIp.Checked = this.tsIpAndName.Checked = false;
      }
      else if (sender == this.tsIpAndName)
      {
        applicationSettings.TypeCameraListVeiw = DeviceNameDisplayFormat.DeviceWithIpAndName;
        this.tsIpAndName.Checked = true;
        this.tsOnlyIp.Checked = this.tsOnlyName.Checked = false;
      }
      // The tree is rebuilt with the new titles. The format is saved with the other settings on
      // close or at the next settings write.
      LoadChannelsList();
    }

    /// <summary>
    /// Stops playback from moving the time scale while the user drags it.
    /// </summary>
    private void monoTimeScale_MouseDown(object sender, MouseEventArgs e)
    {
      this.isMonoTimeScaleMoved = true;
    }

    /// <summary>
    /// On release the scale jumps back to the time actually presented.
    /// </summary>
    private void monoTimeScale_MouseUp(object sender, MouseEventArgs e)
    {
      this.isMonoTimeScaleMoved = false;
      this.monoTimeScale.CurrentAbsoluteTime = this.framePresentController.PresentTime;
      tvDeviceList.Focus();
    }

    /// <summary>
    /// Only the designer components are released here. The controller, stream and storage are
    /// released in FormClosing.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer controls. Load finds the hour, day and minute captions by their name prefixes, so
    /// any new caption needs a matching zero-padded name.
    /// </summary>
    private System.ComponentModel.IContainer components;
    protected System.Windows.Forms.SplitContainer splitContainer;
    protected System.Windows.Forms.TreeView tvDeviceList;
    private System.Windows.Forms.Label lblCurrentTime;
    private System.Windows.Forms.Label lblMonth;
    private System.Windows.Forms.Panel panGridMonth;
    private System.Windows.Forms.Label lblHour_21;
    private System.Windows.Forms.Label lblHour_20;
    private System.Windows.Forms.Label lblHour_19;
    private System.Windows.Forms.Label lblHour_18;
    private System.Windows.Forms.Label lblHour_17;
    private System.Windows.Forms.Label lblHour_16;
    private System.Windows.Forms.Label lblHour_15;
    private System.Windows.Forms.Label lblHour_14;
    private System.Windows.Forms.Label lblHour_13;
    private System.Windows.Forms.Label lblHour_12;
    private System.Windows.Forms.Label lblHour_11;
    private System.Windows.Forms.Label lblHour_10;
    private System.Windows.Forms.Label lblHour_09;
    private System.Windows.Forms.Label lblHour_08;
    private System.Windows.Forms.Label lblHour_07;
    private System.Windows.Forms.Label lblHour_06;
    private System.Windows.Forms.Label lblHour_05;
    private System.Windows.Forms.Label lblHour_04;
    private System.Windows.Forms.Label lblHour_03;
    private System.Windows.Forms.Label lblHour_02;
    private System.Windows.Forms.Label lblHour_01;
    private System.Windows.Forms.Label lblHour_00;
    private System.Windows.Forms.Label lblHour_23;
    private System.Windows.Forms.Label lblHour_22;
    private System.Windows.Forms.Label lblDay_01;
    private System.Windows.Forms.Label lblDay_31;
    private System.Windows.Forms.Label lblDay_30;
    private System.Windows.Forms.Label lblDay_29;
    private System.Windows.Forms.Label lblDay_28;
    private System.Windows.Forms.Label lblDay_27;
    private System.Windows.Forms.Label lblDay_26;
    private System.Windows.Forms.Label lblDay_25;
    private System.Windows.Forms.Label lblDay_24;
    private System.Windows.Forms.Label lblDay_23;
    private System.Windows.Forms.Label lblDay_22;
    private System.Windows.Forms.Label lblDay_21;
    private System.Windows.Forms.Label lblDay_20;
    private System.Windows.Forms.Label lblDay_19;
    private System.Windows.Forms.Label lblDay_18;
    private System.Windows.Forms.Label lblDay_17;
    private System.Windows.Forms.Label lblDay_16;
    private System.Windows.Forms.Label lblDay_15;
    private System.Windows.Forms.Label lblDay_14;
    private System.Windows.Forms.Label lblDay_13;
    private System.Windows.Forms.Label lblDay_12;
    private System.Windows.Forms.Label lblDay_11;
    private System.Windows.Forms.Label lblDay_10;
    private System.Windows.Forms.Label lblDay_09;
    private System.Windows.Forms.Label lblDay_08;
    private System.Windows.Forms.Label lblDay_07;
    private System.Windows.Forms.Label lblDay_06;
    private System.Windows.Forms.Label lblDay_05;
    private System.Windows.Forms.Label lblDay_03;
    private System.Windows.Forms.Label lblDay_04;
    private System.Windows.Forms.Label lblDay_02;
    private System.Windows.Forms.Button btnExit;
    protected System.Windows.Forms.ToolTip mainToolTip;
    private System.Windows.Forms.Label lblMessage;
    protected System.Windows.Forms.Panel panMonoPlayer;
    protected VisualComponents.VideoPanel monoVideoPanel;
    private VisualComponents.TimeScale monoTimeScale;
    private System.Windows.Forms.Label lblMonoPlayerCurrentTime;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label lblMonoPlayerTotalTime;
    private System.Windows.Forms.Timer monoPlayerTimer;
    private VisualComponents.VisualScale volumeScale;
    private System.Windows.Forms.ContextMenuStrip deviceListContextMenu;
    private System.Windows.Forms.ToolStripMenuItem fileStructureMenuItem;
    private System.Windows.Forms.ToolStripMenuItem refreshMenuItem;
    private VisualComponents.DiscreteScale rateScale;
    private System.Windows.Forms.ContextMenuStrip monoVideoPanelContextMenu;
    private System.Windows.Forms.ToolStripMenuItem osdOnMenuItem;
    private System.Windows.Forms.ToolStripMenuItem osdOffMenuItem;
    private System.Windows.Forms.Button btnMinimize;
    private System.Windows.Forms.Button btnAudio;
    private System.Windows.Forms.Button btnSpeed;
    protected XCtrls.BitmapButton btnCapture;
    protected XCtrls.BitmapButton btnSettings;
    protected XCtrls.BitmapButton btnSave;
    protected XCtrls.BitmapButton btnPlayForward;
    protected XCtrls.BitmapButton btnPause;
    protected XCtrls.BitmapButton btnStepBackward;
    protected XCtrls.BitmapButton btnStepForward;
    private System.Windows.Forms.Panel panMainGrid;
    private System.Windows.Forms.Label lblDMessage;
    private System.Windows.Forms.Label lblDhour_23;
    private System.Windows.Forms.Label lblDhour_22;
    private System.Windows.Forms.Label lblDhour_21;
    private System.Windows.Forms.Label lblDhour_20;
    private System.Windows.Forms.Label lblDhour_19;
    private System.Windows.Forms.Label lblDhour_18;
    private System.Windows.Forms.Label lblDhour_17;
    private System.Windows.Forms.Label lblDhour_16;
    private System.Windows.Forms.Label lblDhour_15;
    private System.Windows.Forms.Label lblDhour_14;
    private System.Windows.Forms.Label lblDhour_13;
    private System.Windows.Forms.Label lblDhour_12;
    private System.Windows.Forms.Label lblDhour_11;
    private System.Windows.Forms.Label lblDhour_10;
    private System.Windows.Forms.Label lblDhour_09;
    private System.Windows.Forms.Label lblDhour_08;
    private System.Windows.Forms.Label lblDhour_07;
    private System.Windows.Forms.Label lblDhour_06;
    private System.Windows.Forms.Label lblDhour_05;
    private System.Windows.Forms.Label lblDhour_04;
    private System.Windows.Forms.Label lblDhour_02;
    private System.Windows.Forms.Label lblDhour_03;
    private System.Windows.Forms.Label lblDhour_01;
    private System.Windows.Forms.Label lblDhour_00;
    private System.Windows.Forms.Label lblDmin_00;
    private System.Windows.Forms.Label lblDmin_55;
    private System.Windows.Forms.Label lblDmin_50;
    private System.Windows.Forms.Label lblDmin_45;
    private System.Windows.Forms.Label lblDmin_40;
    private System.Windows.Forms.Label lblDmin_35;
    private System.Windows.Forms.Label lblDmin_30;
    private System.Windows.Forms.Label lblDmin_25;
    private System.Windows.Forms.Label lblDmin_20;
    private System.Windows.Forms.Label lblDmin_15;
    private System.Windows.Forms.Label lblDmin_10;
    private System.Windows.Forms.Label lblDmin_05;
    private System.Windows.Forms.Panel panGridDay;
    private System.Windows.Forms.Label lbScheduleRecType;
    private System.Windows.Forms.Label lbScheduleRecTypeText;
    private System.Windows.Forms.Label lbMotionDetectorRecType;
    private System.Windows.Forms.Label lbMotionDetectorRecTypeText;
    private System.Windows.Forms.Label lbSensorRecTypeText;
    private System.Windows.Forms.NotifyIcon notifyIcon;
    private System.Windows.Forms.ToolStripMenuItem tsCamerasListVeiw;
    private System.Windows.Forms.ToolStripMenuItem tsOnlyIp;
    private System.Windows.Forms.ToolStripMenuItem tsOnlyName;
    private System.Windows.Forms.ToolStripMenuItem tsIpAndName;
    private System.Windows.Forms.Label lbSensorRecType;
    private System.Windows.Forms.Label lbSensorAndDetectorRecType;
    private System.Windows.Forms.Label lbSensorAndDetectorRecTypeText;
    private System.Windows.Forms.Label lbAudioDetectorRecType;
    private System.Windows.Forms.Label lbAudioDetectorRecTypeText;
    private System.Windows.Forms.Label lbOtherDetectorRecType;
    private System.Windows.Forms.Label lbOtherDetectorRecTypeText;

    #region Windows Form Designer generated code
    /// <summary>
    /// required method for designer support
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources =
        new System.ComponentModel.ComponentResourceManager(typeof(MonthGridPlayerForm));
      this.splitContainer = new System.Windows.Forms.SplitContainer();
      this.btnSave = new XCtrls.BitmapButton();
      this.btnSettings = new XCtrls.BitmapButton();
      this.btnCapture = new XCtrls.BitmapButton();
      this.lblCurrentTime = new System.Windows.Forms.Label();
      this.tvDeviceList = new System.Windows.Forms.TreeView();
      this.deviceListContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.tsCamerasListVeiw = new System.Windows.Forms.ToolStripMenuItem();
      this.tsOnlyIp = new System.Windows.Forms.ToolStripMenuItem();
      this.tsOnlyName = new System.Windows.Forms.ToolStripMenuItem();
      this.tsIpAndName = new System.Windows.Forms.ToolStripMenuItem();
      this.fileStructureMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.refreshMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.panMonoPlayer = new System.Windows.Forms.Panel();
      this.btnAudio = new System.Windows.Forms.Button();
      this.btnSpeed = new System.Windows.Forms.Button();
      this.btnStepBackward = new XCtrls.BitmapButton();
      this.label1 = new System.Windows.Forms.Label();
      this.btnStepForward = new XCtrls.BitmapButton();
      this.rateScale = new VisualComponents.DiscreteScale();
      this.lblMonoPlayerTotalTime = new System.Windows.Forms.Label();
      this.lblMonoPlayerCurrentTime = new System.Windows.Forms.Label();
      this.btnPlayForward = new XCtrls.BitmapButton();
      this.monoVideoPanel = new VisualComponents.VideoPanel();
      this.monoVideoPanelContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.osdOnMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.osdOffMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.volumeScale = new VisualComponents.VisualScale();
      this.monoTimeScale = new VisualComponents.TimeScale();
      this.btnPause = new XCtrls.BitmapButton();
      this.panMainGrid = new System.Windows.Forms.Panel();
      this.lbOtherDetectorRecType = new System.Windows.Forms.Label();
      this.lbOtherDetectorRecTypeText = new System.Windows.Forms.Label();
      this.panGridDay = new System.Windows.Forms.Panel();
      this.lblDMessage = new System.Windows.Forms.Label();
      this.lblDmin_00 = new System.Windows.Forms.Label();
      this.lblDmin_05 = new System.Windows.Forms.Label();
      this.lblDmin_10 = new System.Windows.Forms.Label();
      this.lblDmin_15 = new System.Windows.Forms.Label();
      this.lblDmin_20 = new System.Windows.Forms.Label();
      this.lblDmin_25 = new System.Windows.Forms.Label();
      this.lblDmin_30 = new System.Windows.Forms.Label();
      this.lblDmin_35 = new System.Windows.Forms.Label();
      this.lblDmin_40 = new System.Windows.Forms.Label();
      this.lblDmin_45 = new System.Windows.Forms.Label();
      this.lblDmin_50 = new System.Windows.Forms.Label();
      this.lblDmin_55 = new System.Windows.Forms.Label();
      this.lblDhour_00 = new System.Windows.Forms.Label();
      this.lblDhour_01 = new System.Windows.Forms.Label();
      this.lblDhour_02 = new System.Windows.Forms.Label();
      this.lblDhour_03 = new System.Windows.Forms.Label();
      this.lblDhour_04 = new System.Windows.Forms.Label();
      this.lblDhour_05 = new System.Windows.Forms.Label();
      this.lblDhour_06 = new System.Windows.Forms.Label();
      this.lblDhour_07 = new System.Windows.Forms.Label();
      this.lblDhour_08 = new System.Windows.Forms.Label();
      this.lblDhour_09 = new System.Windows.Forms.Label();
      this.lblDhour_10 = new System.Windows.Forms.Label();
      this.lblDhour_11 = new System.Windows.Forms.Label();
      this.lblDhour_12 = new System.Windows.Forms.Label();
      this.lblDhour_13 = new System.Windows.Forms.Label();
      this.lblDhour_14 = new System.Windows.Forms.Label();
      this.lblDhour_15 = new System.Windows.Forms.Label();
      this.lblDhour_16 = new System.Windows.Forms.Label();
      this.lblDhour_17 = new System.Windows.Forms.Label();
      this.lblDhour_18 = new System.Windows.Forms.Label();
      this.lblDhour_19 = new System.Windows.Forms.Label();
      this.lblDhour_20 = new System.Windows.Forms.Label();
      this.lblDhour_21 = new System.Windows.Forms.Label();
      this.lblDhour_22 = new System.Windows.Forms.Label();
      this.lblDhour_23 = new System.Windows.Forms.Label();
      this.lbAudioDetectorRecType = new System.Windows.Forms.Label();
      this.lbAudioDetectorRecTypeText = new System.Windows.Forms.Label();
      this.lbSensorAndDetectorRecType = new System.Windows.Forms.Label();
      this.lbSensorAndDetectorRecTypeText = new System.Windows.Forms.Label();
      this.lbScheduleRecType = new System.Windows.Forms.Label();
      this.lbScheduleRecTypeText = new System.Windows.Forms.Label();
      this.lbMotionDetectorRecType = new System.Windows.Forms.Label();
      this.lbSensorRecTypeText = new System.Windows.Forms.Label();
      this.lbSensorRecType = new System.Windows.Forms.Label();
      this.lbMotionDetectorRecTypeText = new System.Windows.Forms.Label();
      this.panGridMonth = new System.Windows.Forms.Panel();
      this.lblMessage = new System.Windows.Forms.Label();
      this.lblDay_31 = new System.Windows.Forms.Label();
      this.lblDay_30 = new System.Windows.Forms.Label();
      this.lblDay_29 = new System.Windows.Forms.Label();
      this.lblDay_28 = new System.Windows.Forms.Label();
      this.lblDay_27 = new System.Windows.Forms.Label();
      this.lblDay_26 = new System.Windows.Forms.Label();
      this.lblDay_25 = new System.Windows.Forms.Label();
      this.lblDay_24 = new System.Windows.Forms.Label();
      this.lblDay_23 = new System.Windows.Forms.Label();
      this.lblDay_22 = new System.Windows.Forms.Label();
      this.lblDay_21 = new System.Windows.Forms.Label();
      this.lblDay_20 = new System.Windows.Forms.Label();
      this.lblDay_19 = new System.Windows.Forms.Label();
      this.lblDay_18 = new System.Windows.Forms.Label();
      this.lblDay_17 = new System.Windows.Forms.Label();
      this.lblDay_16 = new System.Windows.Forms.Label();
      this.lblDay_15 = new System.Windows.Forms.Label();
      this.lblDay_14 = new System.Windows.Forms.Label();
      this.lblDay_13 = new System.Windows.Forms.Label();
      this.lblDay_12 = new System.Windows.Forms.Label();
      this.lblDay_11 = new System.Windows.Forms.Label();
      this.lblDay_10 = new System.Windows.Forms.Label();
      this.lblDay_09 = new System.Windows.Forms.Label();
      this.lblDay_08 = new System.Windows.Forms.Label();
      this.lblDay_07 = new System.Windows.Forms.Label();
      this.lblDay_06 = new System.Windows.Forms.Label();
      this.lblDay_05 = new System.Windows.Forms.Label();
      this.lblDay_03 = new System.Windows.Forms.Label();
      this.lblDay_04 = new System.Windows.Forms.Label();
      this.lblDay_02 = new System.Windows.Forms.Label();
      this.lblDay_01 = new System.Windows.Forms.Label();
      this.lblHour_23 = new System.Windows.Forms.Label();
      this.lblHour_22 = new System.Windows.Forms.Label();
      this.lblHour_21 = new System.Windows.Forms.Label();
      this.lblHour_20 = new System.Windows.Forms.Label();
      this.lblHour_19 = new System.Windows.Forms.Label();
      this.lblHour_18 = new System.Windows.Forms.Label();
      this.lblHour_17 = new System.Windows.Forms.Label();
      this.lblHour_16 = new System.Windows.Forms.Label();
      this.lblHour_15 = new System.Windows.Forms.Label();
      this.lblHour_14 = new System.Windows.Forms.Label();
      this.lblHour_13 = new System.Windows.Forms.Label();
      this.lblHour_12 = new System.Windows.Forms.Label();
      this.lblHour_11 = new System.Windows.Forms.Label();
      this.lblHour_10 = new System.Windows.Forms.Label();
      this.lblHour_09 = new System.Windows.Forms.Label();
      this.lblHour_08 = new System.Windows.Forms.Label();
      this.lblHour_07 = new System.Windows.Forms.Label();
      this.lblHour_06 = new System.Windows.Forms.Label();
      this.lblHour_05 = new System.Windows.Forms.Label();
      this.lblHour_04 = new System.Windows.Forms.Label();
      this.lblHour_03 = new System.Windows.Forms.Label();
      this.lblHour_02 = new System.Windows.Forms.Label();
      this.lblHour_01 = new System.Windows.Forms.Label();
      this.lblHour_00 = new System.Windows.Forms.Label();
      this.btnMinimize = new System.Windows.Forms.Button();
      this.btnExit = new System.Windows.Forms.Button();
      this.lblMonth = new System.Windows.Forms.Label();
      this.mainToolTip = new System.Windows.Forms.ToolTip(this.components);
      this.monoPlayerTimer = new System.Windows.Forms.Timer(this.components);
      this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
      this.splitContainer.Panel1.SuspendLayout();
      this.splitContainer.Panel2.SuspendLayout();
      this.splitContainer.SuspendLayout();
      this.deviceListContextMenu.SuspendLayout();
      this.panMonoPlayer.SuspendLayout();
      this.monoVideoPanelContextMenu.SuspendLayout();
      this.panMainGrid.SuspendLayout();
      this.panGridDay.SuspendLayout();
      this.panGridMonth.SuspendLayout();
      this.SuspendLayout();
      // 
      // splitContainer
      // 
      this.splitContainer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
      this.splitContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      resources.ApplyResources(this.splitContainer, "splitContainer");
      this.splitContainer.Name = "splitContainer";
      // 
      // splitContainer.Panel1
      // 
      this.splitContainer.Panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
      this.splitContainer.Panel1.Controls.Add(this.btnSave);
      this.splitContainer.Panel1.Controls.Add(this.btnSettings);
      this.splitContainer.Panel1.Controls.Add(this.btnCapture);
      this.splitContainer.Panel1.Controls.Add(this.lblCurrentTime);
      this.splitContainer.Panel1.Controls.Add(this.tvDeviceList);
      // 
      // splitContainer.Panel2
      // 
      this.splitContainer.Panel2.Controls.Add(this.panMonoPlayer);
      this.splitContainer.Panel2.Controls.Add(this.panMainGrid);
      this.splitContainer.Panel2.Controls.Add(this.btnMinimize);
      this.splitContainer.Panel2.Controls.Add(this.btnExit);
      this.splitContainer.Panel2.Controls.Add(this.lblMonth);
      // 
      // btnSave
      // 
      resources.ApplyResources(this.btnSave, "btnSave");
      this.btnSave.BackColor = System.Drawing.Color.Gainsboro;
      this.btnSave.BackgroundDisplayed = false;
      this.btnSave.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
      this.btnSave.BorderDisplayed = false;
      this.btnSave.FlatAppearance.BorderSize = 0;
      this.btnSave.FocusRectangleEnabled = true;
      this.btnSave.ImageBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
      this.btnSave.ImageBorderEnabled = false;
      this.btnSave.ImageDropShadow = true;
      this.btnSave.ImageFocused = null;
      this.btnSave.ImageInactive = ((System.Drawing.Image)(resources.GetObject("btnSave.ImageInactive")));
      this.btnSave.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("btnSave.ImageMouseOver")));
      this.btnSave.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btnSave.ImageNormal")));
      this.btnSave.ImagePressed = ((System.Drawing.Image)(resources.GetObject("btnSave.ImagePressed")));
      this.btnSave.InnerBorderColor = System.Drawing.Color.Transparent;
      this.btnSave.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
      this.btnSave.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
      this.btnSave.Name = "btnSave";
      this.btnSave.OffsetPressedContent = false;
      this.btnSave.StretchImage = true;
      this.btnSave.TextDropShadow = true;
      this.btnSave.UseVisualStyleBackColor = false;
      this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
      // 
      // btnSettings
      // 
      this.btnSettings.BackColor = System.Drawing.Color.Gainsboro;
      this.btnSettings.BackgroundDisplayed = false;
      this.btnSettings.BorderColor = System.Drawing.Color.Transparent;
      this.btnSettings.BorderDisplayed = false;
      this.btnSettings.FocusRectangleEnabled = true;
      resources.ApplyResources(this.btnSettings, "btnSettings");
      this.btnSettings.ImageBorderColor = System.Drawing.Color.Transparent;
      this.btnSettings.ImageBorderEnabled = false;
      this.btnSettings.ImageDropShadow = true;
      this.btnSettings.ImageFocused = null;
      this.btnSettings.ImageInactive = null;
      this.btnSettings.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("btnSettings.ImageMouseOver")));
      this.btnSettings.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btnSettings.ImageNormal")));
      this.btnSettings.ImagePressed = ((System.Drawing.Image)(resources.GetObject("btnSettings.ImagePressed")));
      this.btnSettings.InnerBorderColor = System.Drawing.Color.Transparent;
      this.btnSettings.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
      this.btnSettings.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
      this.btnSettings.Name = "btnSettings";
      this.btnSettings.OffsetPressedContent = false;
      this.btnSettings.StretchImage = true;
      this.btnSettings.TextDropShadow = true;
      this.btnSettings.UseVisualStyleBackColor = true;
      this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
      // 
      // btnCapture
      // 
      this.btnCapture.BackColor = System.Drawing.Color.Transparent;
      this.btnCapture.BackgroundDisplayed = false;
      this.btnCapture.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
      this.btnCapture.BorderDisplayed = false;
      resources.ApplyResources(this.btnCapture, "btnCapture");
      this.btnCapture.FlatAppearance.BorderSize = 0;
      this.btnCapture.FocusRectangleEnabled = true;
      this.btnCapture.ImageBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
      this.btnCapture.ImageBorderEnabled = false;
      this.btnCapture.ImageDropShadow = true;
      this.btnCapture.ImageFocused = null;
      this.btnCapture.ImageInactive = ((System.Drawing.Image)(resources.GetObject("btnCapture.ImageInactive")));
      this.btnCapture.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("btnCapture.ImageMouseOver")));
      this.btnCapture.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btnCapture.ImageNormal")));
      this.btnCapture.ImagePressed = ((System.Drawing.Image)(resources.GetObject("btnCapture.ImagePressed")));
      this.btnCapture.InnerBorderColor = System.Drawing.Color.Transparent;
      this.btnCapture.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
      this.btnCapture.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
      this.btnCapture.Name = "btnCapture";
      this.btnCapture.OffsetPressedContent = false;
      this.btnCapture.StretchImage = true;
      this.btnCapture.TextDropShadow = true;
      this.btnCapture.UseVisualStyleBackColor = false;
      this.btnCapture.Click += new System.EventHandler(this.btnCapture_Click);
      // 
      // lblCurrentTime
      // 
      this.lblCurrentTime.BackColor = System.Drawing.Color.Black;
      this.lblCurrentTime.ForeColor = System.Drawing.Color.Red;
      resources.ApplyResources(this.lblCurrentTime, "lblCurrentTime");
      this.lblCurrentTime.Name = "lblCurrentTime";
      // 
      // tvDeviceList
      // 
      this.tvDeviceList.BackColor = System.Drawing.SystemColors.WindowFrame;
      this.tvDeviceList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.tvDeviceList.ContextMenuStrip = this.deviceListContextMenu;
      this.tvDeviceList.ForeColor = System.Drawing.SystemColors.Menu;
      resources.ApplyResources(this.tvDeviceList, "tvDeviceList");
      this.tvDeviceList.Name = "tvDeviceList";
      this.tvDeviceList.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvDeviceList_BeforeExpand);
      this.tvDeviceList.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvDeviceList_BeforeSelect);
      this.tvDeviceList.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvDeviceList_AfterSelect);
      // 
      // deviceListContextMenu
      // 
      this.deviceListContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsCamerasListVeiw,
            this.fileStructureMenuItem,
            this.refreshMenuItem});
      this.deviceListContextMenu.Name = "fileListContextMenu";
      resources.ApplyResources(this.deviceListContextMenu, "deviceListContextMenu");
      // 
      // tsCamerasListVeiw
      // 
      this.tsCamerasListVeiw.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsOnlyIp,
            this.tsOnlyName,
            this.tsIpAndName});
      this.tsCamerasListVeiw.Name = "tsCamerasListVeiw";
      resources.ApplyResources(this.tsCamerasListVeiw, "tsCamerasListVeiw");
      // 
      // tsOnlyIp
      // 
      this.tsOnlyIp.CheckOnClick = true;
      this.tsOnlyIp.Name = "tsOnlyIp";
      resources.ApplyResources(this.tsOnlyIp, "tsOnlyIp");
      this.tsOnlyIp.Click += new System.EventHandler(this.rb_CamerasListVeiw_CheckedChanged);
      // 
      // tsOnlyName
      // 
      this.tsOnlyName.CheckOnClick = true;
      this.tsOnlyName.Name = "tsOnlyName";
      resources.ApplyResources(this.tsOnlyName, "tsOnlyName");
      this.tsOnlyName.Click += new System.EventHandler(this.rb_CamerasListVeiw_CheckedChanged);
      // 
      // tsIpAndName
      // 
      this.tsIpAndName.CheckOnClick = true;
      this.tsIpAndName.Name = "tsIpAndName";
      resources.ApplyResources(this.tsIpAndName, "tsIpAndName");
      this.tsIpAndName.Click += new System.EventHandler(this.rb_CamerasListVeiw_CheckedChanged);
      // 
      // fileStructureMenuItem
      // 
      this.fileStructureMenuItem.Name = "fileStructureMenuItem";
      resources.ApplyResources(this.fileStructureMenuItem, "fileStructureMenuItem");
      this.fileStructureMenuItem.Click += new System.EventHandler(this.fileStructureMenuItem_Click);
      // 
      // refreshMenuItem
      // 
      resources.ApplyResources(this.refreshMenuItem, "refreshMenuItem");
      this.refreshMenuItem.Name = "refreshMenuItem";
      // 
      // panMonoPlayer
      // 
      this.panMonoPlayer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
      this.panMonoPlayer.Controls.Add(this.btnAudio);
      this.panMonoPlayer.Controls.Add(this.btnSpeed);
      this.panMonoPlayer.Controls.Add(this.btnStepBackward);
      this.panMonoPlayer.Controls.Add(this.label1);
      this.panMonoPlayer.Controls.Add(this.btnStepForward);
      this.panMonoPlayer.Controls.Add(this.rateScale);
      this.panMonoPlayer.Controls.Add(this.lblMonoPlayerTotalTime);
      this.panMonoPlayer.Controls.Add(this.lblMonoPlayerCurrentTime);
      this.panMonoPlayer.Controls.Add(this.btnPlayForward);
      this.panMonoPlayer.Controls.Add(this.monoVideoPanel);
      this.panMonoPlayer.Controls.Add(this.volumeScale);
      this.panMonoPlayer.Controls.Add(this.monoTimeScale);
      this.panMonoPlayer.Controls.Add(this.btnPause);
      resources.ApplyResources(this.panMonoPlayer, "panMonoPlayer");
      this.panMonoPlayer.Name = "panMonoPlayer";
      // 
      // btnAudio
      // 
      this.btnAudio.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
      this.btnAudio.BackgroundImage = FormResources.audioOff;
      this.btnAudio.FlatAppearance.BorderSize = 0;
      this.btnAudio.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(140)))), ((int)(((byte)(140)))), ((int)(((byte)(140)))));
      this.btnAudio.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(130)))), ((int)(((byte)(130)))), ((int)(((byte)(130)))));
      this.btnAudio.ForeColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.btnAudio, "btnAudio");
      this.btnAudio.Name = "btnAudio";
      this.mainToolTip.SetToolTip(this.btnAudio, resources.GetString("btnAudio.ToolTip"));
      this.btnAudio.UseVisualStyleBackColor = false;
      this.btnAudio.Click += new System.EventHandler(this.btnAudio_Click);
      // 
      // btnSpeed
      // 
      this.btnSpeed.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
      this.btnSpeed.BackgroundImage = FormResources.speedOn;
      this.btnSpeed.FlatAppearance.BorderSize = 0;
      this.btnSpeed.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(140)))), ((int)(((byte)(140)))), ((int)(((byte)(140)))));
      this.btnSpeed.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(130)))), ((int)(((byte)(130)))), ((int)(((byte)(130)))));
      this.btnSpeed.ForeColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.btnSpeed, "btnSpeed");
      this.btnSpeed.Name = "btnSpeed";
      this.mainToolTip.SetToolTip(this.btnSpeed, resources.GetString("btnSpeed.ToolTip"));
      this.btnSpeed.UseVisualStyleBackColor = false;
      this.btnSpeed.Click += new System.EventHandler(this.btnRate_Click);
      // 
      // btnStepBackward
      // 
      this.btnStepBackward.BackColor = System.Drawing.Color.Transparent;
      this.btnStepBackward.BackgroundDisplayed = false;
      this.btnStepBackward.BorderColor = System.Drawing.Color.Transparent;
      this.btnStepBackward.BorderDisplayed = false;
      this.btnStepBackward.FocusRectangleEnabled = true;
      this.btnStepBackward.ImageBorderColor = System.Drawing.Color.Transparent;
      this.btnStepBackward.ImageBorderEnabled = false;
      this.btnStepBackward.ImageDropShadow = true;
      this.btnStepBackward.ImageFocused = null;
      this.btnStepBackward.ImageInactive = ((System.Drawing.Image)(resources.GetObject("btnStepBackward.ImageInactive")));
      this.btnStepBackward.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("btnStepBackward.ImageMouseOver")));
      this.btnStepBackward.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btnStepBackward.ImageNormal")));
      this.btnStepBackward.ImagePressed = ((System.Drawing.Image)(resources.GetObject("btnStepBackward.ImagePressed")));
      this.btnStepBackward.InnerBorderColor = System.Drawing.Color.Transparent;
      this.btnStepBackward.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
      this.btnStepBackward.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.btnStepBackward, "btnStepBackward");
      this.btnStepBackward.Name = "btnStepBackward";
      this.btnStepBackward.OffsetPressedContent = false;
      this.btnStepBackward.StretchImage = true;
      this.btnStepBackward.TextDropShadow = true;
      this.mainToolTip.SetToolTip(this.btnStepBackward, resources.GetString("btnStepBackward.ToolTip"));
      this.btnStepBackward.UseVisualStyleBackColor = false;
      this.btnStepBackward.Click += new System.EventHandler(this.btnStepBackward_Click);
      // 
      // label1
      // 
      this.label1.ForeColor = System.Drawing.Color.White;
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // btnStepForward
      // 
      this.btnStepForward.BackColor = System.Drawing.Color.Transparent;
      this.btnStepForward.BackgroundDisplayed = false;
      this.btnStepForward.BorderColor = System.Drawing.Color.Transparent;
      this.btnStepForward.BorderDisplayed = false;
      this.btnStepForward.FocusRectangleEnabled = true;
      this.btnStepForward.ImageBorderColor = System.Drawing.Color.Transparent;
      this.btnStepForward.ImageBorderEnabled = false;
      this.btnStepForward.ImageDropShadow = true;
      this.btnStepForward.ImageFocused = null;
      this.btnStepForward.ImageInactive = ((System.Drawing.Image)(resources.GetObject("btnStepForward.ImageInactive")));
      this.btnStepForward.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("btnStepForward.ImageMouseOver")));
      this.btnStepForward.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btnStepForward.ImageNormal")));
      this.btnStepForward.ImagePressed = ((System.Drawing.Image)(resources.GetObject("btnStepForward.ImagePressed")));
      this.btnStepForward.InnerBorderColor = System.Drawing.Color.Transparent;
      this.btnStepForward.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
      this.btnStepForward.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.btnStepForward, "btnStepForward");
      this.btnStepForward.Name = "btnStepForward";
      this.btnStepForward.OffsetPressedContent = false;
      this.btnStepForward.StretchImage = true;
      this.btnStepForward.TextDropShadow = true;
      this.mainToolTip.SetToolTip(this.btnStepForward, resources.GetString("btnStepForward.ToolTip"));
      this.btnStepForward.UseVisualStyleBackColor = false;
      this.btnStepForward.Click += new System.EventHandler(this.btnStepForward_Click);
      // 
      // rateScale
      // 
      this.rateScale.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
      this.rateScale.ForeColor = System.Drawing.Color.Silver;
      resources.ApplyResources(this.rateScale, "rateScale");
      this.rateScale.Name = "rateScale";
      this.rateScale.ScaleBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(157)))), ((int)(((byte)(156)))), ((int)(((byte)(153)))));
      this.rateScale.ScaleForeColor = System.Drawing.SystemColors.ControlText;
      this.rateScale.ScaleMarks = new string[] {
        resources.GetString("rateScale.ScaleMarks"),
        resources.GetString("rateScale.ScaleMarks1"),
        resources.GetString("rateScale.ScaleMarks2"),
        resources.GetString("rateScale.ScaleMarks3"),
        resources.GetString("rateScale.ScaleMarks4"),
        resources.GetString("rateScale.ScaleMarks5"),
        resources.GetString("rateScale.ScaleMarks6"),
        resources.GetString("rateScale.ScaleMarks7")};
      this.rateScale.SelectedMarkIndex = 0;
      this.rateScale.ShowToolTip = true;
      this.rateScale.ShowValueWhileMove = true;
      this.rateScale.Value = "1/4";
      this.rateScale.DiscretMarkChanged += new VisualComponents.DiscreteScale.DiscretMarkChangedDelegate(this.rateScale_DiscretMarkChanged);
      this.rateScale.MouseUp += new System.Windows.Forms.MouseEventHandler(this.RateScale_MouseUp);
      // 
      // lblMonoPlayerTotalTime
      // 
      this.lblMonoPlayerTotalTime.ForeColor = System.Drawing.Color.White;
      resources.ApplyResources(this.lblMonoPlayerTotalTime, "lblMonoPlayerTotalTime");
      this.lblMonoPlayerTotalTime.Name = "lblMonoPlayerTotalTime";
      // 
      // lblMonoPlayerCurrentTime
      // 
      this.lblMonoPlayerCurrentTime.ForeColor = System.Drawing.Color.White;
      resources.ApplyResources(this.lblMonoPlayerCurrentTime, "lblMonoPlayerCurrentTime");
      this.lblMonoPlayerCurrentTime.Name = "lblMonoPlayerCurrentTime";
      // 
      // btnPlayForward
      // 
      this.btnPlayForward.BackColor = System.Drawing.Color.Transparent;
      this.btnPlayForward.BackgroundDisplayed = false;
      this.btnPlayForward.BorderColor = System.Drawing.Color.Transparent;
      this.btnPlayForward.BorderDisplayed = false;
      this.btnPlayForward.FocusRectangleEnabled = true;
      this.btnPlayForward.ImageBorderColor = System.Drawing.Color.Transparent;
      this.btnPlayForward.ImageBorderEnabled = false;
      this.btnPlayForward.ImageDropShadow = true;
      this.btnPlayForward.ImageFocused = null;
      this.btnPlayForward.ImageInactive = ((System.Drawing.Image)(resources.GetObject("btnPlayForward.ImageInactive")));
      this.btnPlayForward.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("btnPlayForward.ImageMouseOver")));
      this.btnPlayForward.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btnPlayForward.ImageNormal")));
      this.btnPlayForward.ImagePressed = ((System.Drawing.Image)(resources.GetObject("btnPlayForward.ImagePressed")));
      this.btnPlayForward.InnerBorderColor = System.Drawing.Color.Transparent;
      this.btnPlayForward.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
      this.btnPlayForward.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.btnPlayForward, "btnPlayForward");
      this.btnPlayForward.Name = "btnPlayForward";
      this.btnPlayForward.OffsetPressedContent = false;
      this.btnPlayForward.StretchImage = true;
      this.btnPlayForward.TextDropShadow = true;
      this.btnPlayForward.UseVisualStyleBackColor = false;
      this.btnPlayForward.Click += new System.EventHandler(this.btnPlayForward_Click);
      // 
      // monoVideoPanel
      // 
      this.monoVideoPanel.AlarmBorderColor = System.Drawing.Color.Red;
      this.monoVideoPanel.AlarmBorderWidth = 0;
      this.monoVideoPanel.BackColor = System.Drawing.Color.Black;
      this.monoVideoPanel.BorderColor = System.Drawing.Color.Gray;
      this.monoVideoPanel.BorderWidth = 0;
      this.monoVideoPanel.BottomStatusText = "";
      this.monoVideoPanel.ContextMenuStrip = this.monoVideoPanelContextMenu;
      resources.ApplyResources(this.monoVideoPanel, "monoVideoPanel");
      this.monoVideoPanel.Name = "monoVideoPanel";
      this.monoVideoPanel.statusText = "";
      this.monoVideoPanel.StringInPanel = false;
      this.monoVideoPanel.TextPanelLocation = VisualComponents.VideoPanel.TextPanelLocations.BottomMiddle;
      this.monoVideoPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.monoVideoPanel_Paint);
      // 
      // monoVideoPanelContextMenu
      // 
      this.monoVideoPanelContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.osdOnMenuItem,
            this.osdOffMenuItem});
      this.monoVideoPanelContextMenu.Name = "monoVideoPanelContextMenu";
      resources.ApplyResources(this.monoVideoPanelContextMenu, "monoVideoPanelContextMenu");
      // 
      // osdOnMenuItem
      // 
      this.osdOnMenuItem.Name = "osdOnMenuItem";
      resources.ApplyResources(this.osdOnMenuItem, "osdOnMenuItem");
      this.osdOnMenuItem.Click += new System.EventHandler(this.osdOnMenuItem_Click);
      // 
      // osdOffMenuItem
      // 
      this.osdOffMenuItem.Name = "osdOffMenuItem";
      resources.ApplyResources(this.osdOffMenuItem, "osdOffMenuItem");
      this.osdOffMenuItem.Click += new System.EventHandler(this.osdOffMenuItem_Click);
      // 
      // volumeScale
      // 
      this.volumeScale.Maximum = 0D;
      this.volumeScale.Minimum = -10000D;
      resources.ApplyResources(this.volumeScale, "volumeScale");
      this.volumeScale.Name = "volumeScale";
      this.volumeScale.ScaleBackColor = System.Drawing.Color.Silver;
      this.volumeScale.ScaleBorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.volumeScale.ScaleForeColor = System.Drawing.SystemColors.ControlText;
      this.volumeScale.ShowToolTip = false;
      this.volumeScale.ShowValueWhileMove = false;
      this.volumeScale.Value = -10000D;
      this.volumeScale.FingerPositionChanged += new VisualComponents.VisualScale.FingerPositionChangedDelegate(this.volumeScale_FingerPositionChanged);
      this.volumeScale.MouseUp += new System.Windows.Forms.MouseEventHandler(this.VolumeScale_MouseUp);
      // 
      // monoTimeScale
      // 
      this.monoTimeScale.AllowDrop = true;
      this.monoTimeScale.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.monoTimeScale.CurrentAbsoluteTime = new System.DateTime(((long)(0)));
      this.monoTimeScale.LeftTimeBound = new System.DateTime(((long)(0)));
      resources.ApplyResources(this.monoTimeScale, "monoTimeScale");
      this.monoTimeScale.Name = "monoTimeScale";
      this.monoTimeScale.RightTimeBound = new System.DateTime(9999, 12, 31, 23, 59, 59, 999);
      this.monoTimeScale.ScaleBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(157)))), ((int)(((byte)(156)))), ((int)(((byte)(153)))));
      this.monoTimeScale.ScaleBorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.monoTimeScale.ScaleForeColor = System.Drawing.SystemColors.ControlText;
      this.monoTimeScale.ShowCentralLine = true;
      this.monoTimeScale.ShowToolTip = true;
      this.monoTimeScale.ShowValueWhileMove = true;
      this.monoTimeScale.ToolTipDateFormat = "dd.MM.yyyy HH:mm:ss.fff";
      this.monoTimeScale.CurrentTimeChanged += new VisualComponents.TimeScale.CurrentTimeChangedDelegate(this.monoTimeScale_CurrentTimeChanged);
      this.monoTimeScale.MouseDown += new System.Windows.Forms.MouseEventHandler(this.monoTimeScale_MouseDown);
      this.monoTimeScale.MouseUp += new System.Windows.Forms.MouseEventHandler(this.monoTimeScale_MouseUp);
      // 
      // btnPause
      // 
      this.btnPause.BackColor = System.Drawing.Color.Transparent;
      this.btnPause.BackgroundDisplayed = false;
      this.btnPause.BorderColor = System.Drawing.Color.Transparent;
      this.btnPause.BorderDisplayed = false;
      this.btnPause.FocusRectangleEnabled = true;
      this.btnPause.ImageBorderColor = System.Drawing.Color.Transparent;
      this.btnPause.ImageBorderEnabled = false;
      this.btnPause.ImageDropShadow = true;
      this.btnPause.ImageFocused = null;
      this.btnPause.ImageInactive = ((System.Drawing.Image)(resources.GetObject("btnPause.ImageInactive")));
      this.btnPause.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("btnPause.ImageMouseOver")));
      this.btnPause.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btnPause.ImageNormal")));
      this.btnPause.ImagePressed = ((System.Drawing.Image)(resources.GetObject("btnPause.ImagePressed")));
      this.btnPause.InnerBorderColor = System.Drawing.Color.Transparent;
      this.btnPause.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
      this.btnPause.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.btnPause, "btnPause");
      this.btnPause.Name = "btnPause";
      this.btnPause.OffsetPressedContent = false;
      this.btnPause.StretchImage = true;
      this.btnPause.TextDropShadow = true;
      this.btnPause.UseVisualStyleBackColor = false;
      this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
      // 
      // panMainGrid
      // 
      this.panMainGrid.Controls.Add(this.panGridMonth);
      this.panMainGrid.Controls.Add(this.lbOtherDetectorRecType);
      this.panMainGrid.Controls.Add(this.lbOtherDetectorRecTypeText);
      this.panMainGrid.Controls.Add(this.panGridDay);
      this.panMainGrid.Controls.Add(this.lbAudioDetectorRecType);
      this.panMainGrid.Controls.Add(this.lbAudioDetectorRecTypeText);
      this.panMainGrid.Controls.Add(this.lbSensorAndDetectorRecType);
      this.panMainGrid.Controls.Add(this.lbSensorAndDetectorRecTypeText);
      this.panMainGrid.Controls.Add(this.lbScheduleRecType);
      this.panMainGrid.Controls.Add(this.lbScheduleRecTypeText);
      this.panMainGrid.Controls.Add(this.lbMotionDetectorRecType);
      this.panMainGrid.Controls.Add(this.lbSensorRecTypeText);
      this.panMainGrid.Controls.Add(this.lbSensorRecType);
      this.panMainGrid.Controls.Add(this.lbMotionDetectorRecTypeText);
      resources.ApplyResources(this.panMainGrid, "panDayGrid");
      this.panMainGrid.Name = "panDayGrid";
      // 
      // lbOtherDetectorRecType
      // 
      this.lbOtherDetectorRecType.BackColor = System.Drawing.Color.Aqua;
      this.lbOtherDetectorRecType.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.lbOtherDetectorRecType.ForeColor = System.Drawing.Color.Aqua;
      resources.ApplyResources(this.lbOtherDetectorRecType, "lbOtherDetectorRecType");
      this.lbOtherDetectorRecType.Name = "lbOtherDetectorRecType";
      // 
      // lbOtherDetectorRecTypeText
      // 
      this.lbOtherDetectorRecTypeText.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
      resources.ApplyResources(this.lbOtherDetectorRecTypeText, "lbOtherDetectorRecTypeText");
      this.lbOtherDetectorRecTypeText.Name = "lbOtherDetectorRecTypeText";
      // 
      // panGridDay
      // 
      this.panGridDay.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(100)))), ((int)(((byte)(100)))));
      this.panGridDay.Controls.Add(this.lblDMessage);
      this.panGridDay.Controls.Add(this.lblDmin_00);
      this.panGridDay.Controls.Add(this.lblDmin_05);
      this.panGridDay.Controls.Add(this.lblDmin_10);
      this.panGridDay.Controls.Add(this.lblDmin_15);
      this.panGridDay.Controls.Add(this.lblDmin_20);
      this.panGridDay.Controls.Add(this.lblDmin_25);
      this.panGridDay.Controls.Add(this.lblDmin_30);
      this.panGridDay.Controls.Add(this.lblDmin_35);
      this.panGridDay.Controls.Add(this.lblDmin_40);
      this.panGridDay.Controls.Add(this.lblDmin_45);
      this.panGridDay.Controls.Add(this.lblDmin_50);
      this.panGridDay.Controls.Add(this.lblDmin_55);
      this.panGridDay.Controls.Add(this.lblDhour_00);
      this.panGridDay.Controls.Add(this.lblDhour_01);
      this.panGridDay.Controls.Add(this.lblDhour_02);
      this.panGridDay.Controls.Add(this.lblDhour_03);
      this.panGridDay.Controls.Add(this.lblDhour_04);
      this.panGridDay.Controls.Add(this.lblDhour_05);
      this.panGridDay.Controls.Add(this.lblDhour_06);
      this.panGridDay.Controls.Add(this.lblDhour_07);
      this.panGridDay.Controls.Add(this.lblDhour_08);
      this.panGridDay.Controls.Add(this.lblDhour_09);
      this.panGridDay.Controls.Add(this.lblDhour_10);
      this.panGridDay.Controls.Add(this.lblDhour_11);
      this.panGridDay.Controls.Add(this.lblDhour_12);
      this.panGridDay.Controls.Add(this.lblDhour_13);
      this.panGridDay.Controls.Add(this.lblDhour_14);
      this.panGridDay.Controls.Add(this.lblDhour_15);
      this.panGridDay.Controls.Add(this.lblDhour_16);
      this.panGridDay.Controls.Add(this.lblDhour_17);
      this.panGridDay.Controls.Add(this.lblDhour_18);
      this.panGridDay.Controls.Add(this.lblDhour_19);
      this.panGridDay.Controls.Add(this.lblDhour_20);
      this.panGridDay.Controls.Add(this.lblDhour_21);
      this.panGridDay.Controls.Add(this.lblDhour_22);
      this.panGridDay.Controls.Add(this.lblDhour_23);
      resources.ApplyResources(this.panGridDay, "panGridD");
      this.panGridDay.Name = "panGridD";
      this.panGridDay.Paint += new System.Windows.Forms.PaintEventHandler(this.panGridD_Paint);
      this.panGridDay.Resize += new System.EventHandler(this.panGridD_Resize);
      // 
      // lblDMessage
      // 
      this.lblDMessage.BackColor = System.Drawing.SystemColors.Info;
      this.lblDMessage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.lblDMessage.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
      resources.ApplyResources(this.lblDMessage, "lblDMessage");
      this.lblDMessage.Name = "lblDMessage";
      // 
      // lblDmin_00
      // 
      resources.ApplyResources(this.lblDmin_00, "lblDmin_00");
      this.lblDmin_00.Name = "lblDmin_00";
      // 
      // lblDmin_05
      // 
      resources.ApplyResources(this.lblDmin_05, "lblDmin_05");
      this.lblDmin_05.Name = "lblDmin_05";
      // 
      // lblDmin_10
      // 
      resources.ApplyResources(this.lblDmin_10, "lblDmin_10");
      this.lblDmin_10.Name = "lblDmin_10";
      // 
      // lblDmin_15
      // 
      resources.ApplyResources(this.lblDmin_15, "lblDmin_15");
      this.lblDmin_15.Name = "lblDmin_15";
      // 
      // lblDmin_20
      // 
      resources.ApplyResources(this.lblDmin_20, "lblDmin_20");
      this.lblDmin_20.Name = "lblDmin_20";
      // 
      // lblDmin_25
      // 
      resources.ApplyResources(this.lblDmin_25, "lblDmin_25");
      this.lblDmin_25.Name = "lblDmin_25";
      // 
      // lblDmin_30
      // 
      resources.ApplyResources(this.lblDmin_30, "lblDmin_30");
      this.lblDmin_30.Name = "lblDmin_30";
      // 
      // lblDmin_35
      // 
      resources.ApplyResources(this.lblDmin_35, "lblDmin_35");
      this.lblDmin_35.Name = "lblDmin_35";
      // 
      // lblDmin_40
      // 
      resources.ApplyResources(this.lblDmin_40, "lblDmin_40");
      this.lblDmin_40.Name = "lblDmin_40";
      // 
      // lblDmin_45
      // 
      resources.ApplyResources(this.lblDmin_45, "lblDmin_45");
      this.lblDmin_45.Name = "lblDmin_45";
      // 
      // lblDmin_50
      // 
      resources.ApplyResources(this.lblDmin_50, "lblDmin_50");
      this.lblDmin_50.Name = "lblDmin_50";
      // 
      // lblDmin_55
      // 
      resources.ApplyResources(this.lblDmin_55, "lblDmin_55");
      this.lblDmin_55.Name = "lblDmin_55";
      // 
      // lblDhour_00
      // 
      resources.ApplyResources(this.lblDhour_00, "lblDhour_00");
      this.lblDhour_00.Name = "lblDhour_00";
      // 
      // lblDhour_01
      // 
      resources.ApplyResources(this.lblDhour_01, "lblDhour_01");
      this.lblDhour_01.Name = "lblDhour_01";
      // 
      // lblDhour_02
      // 
      resources.ApplyResources(this.lblDhour_02, "lblDhour_02");
      this.lblDhour_02.Name = "lblDhour_02";
      // 
      // lblDhour_03
      // 
      resources.ApplyResources(this.lblDhour_03, "lblDhour_03");
      this.lblDhour_03.Name = "lblDhour_03";
      // 
      // lblDhour_04
      // 
      resources.ApplyResources(this.lblDhour_04, "lblDhour_04");
      this.lblDhour_04.Name = "lblDhour_04";
      // 
      // lblDhour_05
      // 
      resources.ApplyResources(this.lblDhour_05, "lblDhour_05");
      this.lblDhour_05.Name = "lblDhour_05";
      // 
      // lblDhour_06
      // 
      resources.ApplyResources(this.lblDhour_06, "lblDhour_06");
      this.lblDhour_06.Name = "lblDhour_06";
      // 
      // lblDhour_07
      // 
      resources.ApplyResources(this.lblDhour_07, "lblDhour_07");
      this.lblDhour_07.Name = "lblDhour_07";
      // 
      // lblDhour_08
      // 
      resources.ApplyResources(this.lblDhour_08, "lblDhour_08");
      this.lblDhour_08.Name = "lblDhour_08";
      // 
      // lblDhour_09
      // 
      resources.ApplyResources(this.lblDhour_09, "lblDhour_09");
      this.lblDhour_09.Name = "lblDhour_09";
      // 
      // lblDhour_10
      // 
      resources.ApplyResources(this.lblDhour_10, "lblDhour_10");
      this.lblDhour_10.Name = "lblDhour_10";
      // 
      // lblDhour_11
      // 
      resources.ApplyResources(this.lblDhour_11, "lblDhour_11");
      this.lblDhour_11.Name = "lblDhour_11";
      // 
      // lblDhour_12
      // 
      resources.ApplyResources(this.lblDhour_12, "lblDhour_12");
      this.lblDhour_12.Name = "lblDhour_12";
      // 
      // lblDhour_13
      // 
      resources.ApplyResources(this.lblDhour_13, "lblDhour_13");
      this.lblDhour_13.Name = "lblDhour_13";
      // 
      // lblDhour_14
      // 
      resources.ApplyResources(this.lblDhour_14, "lblDhour_14");
      this.lblDhour_14.Name = "lblDhour_14";
      // 
      // lblDhour_15
      // 
      resources.ApplyResources(this.lblDhour_15, "lblDhour_15");
      this.lblDhour_15.Name = "lblDhour_15";
      // 
      // lblDhour_16
      // 
      resources.ApplyResources(this.lblDhour_16, "lblDhour_16");
      this.lblDhour_16.Name = "lblDhour_16";
      // 
      // lblDhour_17
      // 
      resources.ApplyResources(this.lblDhour_17, "lblDhour_17");
      this.lblDhour_17.Name = "lblDhour_17";
      // 
      // lblDhour_18
      // 
      resources.ApplyResources(this.lblDhour_18, "lblDhour_18");
      this.lblDhour_18.Name = "lblDhour_18";
      // 
      // lblDhour_19
      // 
      resources.ApplyResources(this.lblDhour_19, "lblDhour_19");
      this.lblDhour_19.Name = "lblDhour_19";
      // 
      // lblDhour_20
      // 
      resources.ApplyResources(this.lblDhour_20, "lblDhour_20");
      this.lblDhour_20.Name = "lblDhour_20";
      // 
      // lblDhour_21
      // 
      resources.ApplyResources(this.lblDhour_21, "lblDhour_21");
      this.lblDhour_21.Name = "lblDhour_21";
      // 
      // lblDhour_22
      // 
      resources.ApplyResources(this.lblDhour_22, "lblDhour_22");
      this.lblDhour_22.Name = "lblDhour_22";
      // 
      // lblDhour_23
      // 
      resources.ApplyResources(this.lblDhour_23, "lblDhour_23");
      this.lblDhour_23.Name = "lblDhour_23";
      // 
      // lbAudioDetectorRecType
      // 
      this.lbAudioDetectorRecType.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(138)))), ((int)(((byte)(43)))), ((int)(((byte)(226)))));
      this.lbAudioDetectorRecType.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.lbAudioDetectorRecType.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(138)))), ((int)(((byte)(43)))), ((int)(((byte)(226)))));
      resources.ApplyResources(this.lbAudioDetectorRecType, "lbAudioDetectorRecType");
      this.lbAudioDetectorRecType.Name = "lbAudioDetectorRecType";
      // 
      // lbAudioDetectorRecTypeText
      // 
      this.lbAudioDetectorRecTypeText.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
      resources.ApplyResources(this.lbAudioDetectorRecTypeText, "lbAudioDetectorRecTypeText");
      this.lbAudioDetectorRecTypeText.Name = "lbAudioDetectorRecTypeText";
      // 
      // lbSensorAndDetectorRecType
      // 
      this.lbSensorAndDetectorRecType.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(165)))), ((int)(((byte)(0)))));
      this.lbSensorAndDetectorRecType.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.lbSensorAndDetectorRecType.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(165)))), ((int)(((byte)(0)))));
      resources.ApplyResources(this.lbSensorAndDetectorRecType, "lbSensorAndDetectorRecType");
      this.lbSensorAndDetectorRecType.Name = "lbSensorAndDetectorRecType";
      // 
      // lbSensorAndDetectorRecTypeText
      // 
      this.lbSensorAndDetectorRecTypeText.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
      resources.ApplyResources(this.lbSensorAndDetectorRecTypeText, "lbSensorAndDetectorRecTypeText");
      this.lbSensorAndDetectorRecTypeText.Name = "lbSensorAndDetectorRecTypeText";
      // 
      // lbScheduleRecType
      // 
      this.lbScheduleRecType.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(176)))), ((int)(((byte)(80)))));
      this.lbScheduleRecType.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.lbScheduleRecType.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(176)))), ((int)(((byte)(80)))));
      resources.ApplyResources(this.lbScheduleRecType, "lbScheduleRecType");
      this.lbScheduleRecType.Name = "lbScheduleRecType";
      // 
      // lbScheduleRecTypeText
      // 
      this.lbScheduleRecTypeText.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
      resources.ApplyResources(this.lbScheduleRecTypeText, "lbScheduleRecTypeText");
      this.lbScheduleRecTypeText.Name = "lbScheduleRecTypeText";
      // 
      // lbMotionDetectorRecType
      // 
      this.lbMotionDetectorRecType.BackColor = System.Drawing.Color.Red;
      this.lbMotionDetectorRecType.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.lbMotionDetectorRecType.ForeColor = System.Drawing.Color.Red;
      resources.ApplyResources(this.lbMotionDetectorRecType, "lbMotionDetectorRecType");
      this.lbMotionDetectorRecType.Name = "lbMotionDetectorRecType";
      // 
      // lbSensorRecTypeText
      // 
      this.lbSensorRecTypeText.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
      resources.ApplyResources(this.lbSensorRecTypeText, "lbSensorRecTypeText");
      this.lbSensorRecTypeText.Name = "lbSensorRecTypeText";
      // 
      // lbSensorRecType
      // 
      this.lbSensorRecType.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(52)))), ((int)(((byte)(117)))), ((int)(((byte)(205)))));
      this.lbSensorRecType.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.lbSensorRecType.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(52)))), ((int)(((byte)(117)))), ((int)(((byte)(205)))));
      resources.ApplyResources(this.lbSensorRecType, "lbSensorRecType");
      this.lbSensorRecType.Name = "lbSensorRecType";
      // 
      // lbMotionDetectorRecTypeText
      // 
      this.lbMotionDetectorRecTypeText.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
      resources.ApplyResources(this.lbMotionDetectorRecTypeText, "lbMotionDetectorRecTypeText");
      this.lbMotionDetectorRecTypeText.Name = "lbMotionDetectorRecTypeText";
      // 
      // panGridMonth
      // 
      this.panGridMonth.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(100)))), ((int)(((byte)(100)))));
      this.panGridMonth.Controls.Add(this.lblMessage);
      this.panGridMonth.Controls.Add(this.lblDay_31);
      this.panGridMonth.Controls.Add(this.lblDay_30);
      this.panGridMonth.Controls.Add(this.lblDay_29);
      this.panGridMonth.Controls.Add(this.lblDay_28);
      this.panGridMonth.Controls.Add(this.lblDay_27);
      this.panGridMonth.Controls.Add(this.lblDay_26);
      this.panGridMonth.Controls.Add(this.lblDay_25);
      this.panGridMonth.Controls.Add(this.lblDay_24);
      this.panGridMonth.Controls.Add(this.lblDay_23);
      this.panGridMonth.Controls.Add(this.lblDay_22);
      this.panGridMonth.Controls.Add(this.lblDay_21);
      this.panGridMonth.Controls.Add(this.lblDay_20);
      this.panGridMonth.Controls.Add(this.lblDay_19);
      this.panGridMonth.Controls.Add(this.lblDay_18);
      this.panGridMonth.Controls.Add(this.lblDay_17);
      this.panGridMonth.Controls.Add(this.lblDay_16);
      this.panGridMonth.Controls.Add(this.lblDay_15);
      this.panGridMonth.Controls.Add(this.lblDay_14);
      this.panGridMonth.Controls.Add(this.lblDay_13);
      this.panGridMonth.Controls.Add(this.lblDay_12);
      this.panGridMonth.Controls.Add(this.lblDay_11);
      this.panGridMonth.Controls.Add(this.lblDay_10);
      this.panGridMonth.Controls.Add(this.lblDay_09);
      this.panGridMonth.Controls.Add(this.lblDay_08);
      this.panGridMonth.Controls.Add(this.lblDay_07);
      this.panGridMonth.Controls.Add(this.lblDay_06);
      this.panGridMonth.Controls.Add(this.lblDay_05);
      this.panGridMonth.Controls.Add(this.lblDay_03);
      this.panGridMonth.Controls.Add(this.lblDay_04);
      this.panGridMonth.Controls.Add(this.lblDay_02);
      this.panGridMonth.Controls.Add(this.lblDay_01);
      this.panGridMonth.Controls.Add(this.lblHour_23);
      this.panGridMonth.Controls.Add(this.lblHour_22);
      this.panGridMonth.Controls.Add(this.lblHour_21);
      this.panGridMonth.Controls.Add(this.lblHour_20);
      this.panGridMonth.Controls.Add(this.lblHour_19);
      this.panGridMonth.Controls.Add(this.lblHour_18);
      this.panGridMonth.Controls.Add(this.lblHour_17);
      this.panGridMonth.Controls.Add(this.lblHour_16);
      this.panGridMonth.Controls.Add(this.lblHour_15);
      this.panGridMonth.Controls.Add(this.lblHour_14);
      this.panGridMonth.Controls.Add(this.lblHour_13);
      this.panGridMonth.Controls.Add(this.lblHour_12);
      this.panGridMonth.Controls.Add(this.lblHour_11);
      this.panGridMonth.Controls.Add(this.lblHour_10);
      this.panGridMonth.Controls.Add(this.lblHour_09);
      this.panGridMonth.Controls.Add(this.lblHour_08);
      this.panGridMonth.Controls.Add(this.lblHour_07);
      this.panGridMonth.Controls.Add(this.lblHour_06);
      this.panGridMonth.Controls.Add(this.lblHour_05);
      this.panGridMonth.Controls.Add(this.lblHour_04);
      this.panGridMonth.Controls.Add(this.lblHour_03);
      this.panGridMonth.Controls.Add(this.lblHour_02);
      this.panGridMonth.Controls.Add(this.lblHour_01);
      this.panGridMonth.Controls.Add(this.lblHour_00);
      resources.ApplyResources(this.panGridMonth, "panGrid");
      this.panGridMonth.Name = "panGrid";
      this.panGridMonth.Paint += new System.Windows.Forms.PaintEventHandler(this.panGrid_Paint);
      this.panGridMonth.Resize += new System.EventHandler(this.panGrid_Resize);
      // 
      // lblMessage
      // 
      this.lblMessage.BackColor = System.Drawing.SystemColors.Info;
      this.lblMessage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.lblMessage.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
      resources.ApplyResources(this.lblMessage, "lblMessage");
      this.lblMessage.Name = "lblMessage";
      // 
      // lblDay_31
      // 
      resources.ApplyResources(this.lblDay_31, "lblDay_31");
      this.lblDay_31.Name = "lblDay_31";
      // 
      // lblDay_30
      // 
      resources.ApplyResources(this.lblDay_30, "lblDay_30");
      this.lblDay_30.Name = "lblDay_30";
      // 
      // lblDay_29
      // 
      resources.ApplyResources(this.lblDay_29, "lblDay_29");
      this.lblDay_29.Name = "lblDay_29";
      // 
      // lblDay_28
      // 
      resources.ApplyResources(this.lblDay_28, "lblDay_28");
      this.lblDay_28.Name = "lblDay_28";
      // 
      // lblDay_27
      // 
      resources.ApplyResources(this.lblDay_27, "lblDay_27");
      this.lblDay_27.Name = "lblDay_27";
      // 
      // lblDay_26
      // 
      resources.ApplyResources(this.lblDay_26, "lblDay_26");
      this.lblDay_26.Name = "lblDay_26";
      // 
      // lblDay_25
      // 
      resources.ApplyResources(this.lblDay_25, "lblDay_25");
      this.lblDay_25.Name = "lblDay_25";
      // 
      // lblDay_24
      // 
      resources.ApplyResources(this.lblDay_24, "lblDay_24");
      this.lblDay_24.Name = "lblDay_24";
      // 
      // lblDay_23
      // 
      resources.ApplyResources(this.lblDay_23, "lblDay_23");
      this.lblDay_23.Name = "lblDay_23";
      // 
      // lblDay_22
      // 
      resources.ApplyResources(this.lblDay_22, "lblDay_22");
      this.lblDay_22.Name = "lblDay_22";
      // 
      // lblDay_21
      // 
      resources.ApplyResources(this.lblDay_21, "lblDay_21");
      this.lblDay_21.Name = "lblDay_21";
      // 
      // lblDay_20
      // 
      resources.ApplyResources(this.lblDay_20, "lblDay_20");
      this.lblDay_20.Name = "lblDay_20";
      // 
      // lblDay_19
      // 
      resources.ApplyResources(this.lblDay_19, "lblDay_19");
      this.lblDay_19.Name = "lblDay_19";
      // 
      // lblDay_18
      // 
      resources.ApplyResources(this.lblDay_18, "lblDay_18");
      this.lblDay_18.Name = "lblDay_18";
      // 
      // lblDay_17
      // 
      resources.ApplyResources(this.lblDay_17, "lblDay_17");
      this.lblDay_17.Name = "lblDay_17";
      // 
      // lblDay_16
      // 
      resources.ApplyResources(this.lblDay_16, "lblDay_16");
      this.lblDay_16.Name = "lblDay_16";
      // 
      // lblDay_15
      // 
      resources.ApplyResources(this.lblDay_15, "lblDay_15");
      this.lblDay_15.Name = "lblDay_15";
      // 
      // lblDay_14
      // 
      resources.ApplyResources(this.lblDay_14, "lblDay_14");
      this.lblDay_14.Name = "lblDay_14";
      // 
      // lblDay_13
      // 
      resources.ApplyResources(this.lblDay_13, "lblDay_13");
      this.lblDay_13.Name = "lblDay_13";
      // 
      // lblDay_12
      // 
      resources.ApplyResources(this.lblDay_12, "lblDay_12");
      this.lblDay_12.Name = "lblDay_12";
      // 
      // lblDay_11
      // 
      resources.ApplyResources(this.lblDay_11, "lblDay_11");
      this.lblDay_11.Name = "lblDay_11";
      // 
      // lblDay_10
      // 
      resources.ApplyResources(this.lblDay_10, "lblDay_10");
      this.lblDay_10.Name = "lblDay_10";
      // 
      // lblDay_09
      // 
      resources.ApplyResources(this.lblDay_09, "lblDay_09");
      this.lblDay_09.Name = "lblDay_09";
      // 
      // lblDay_08
      // 
      resources.ApplyResources(this.lblDay_08, "lblDay_08");
      this.lblDay_08.Name = "lblDay_08";
      // 
      // lblDay_07
      // 
      resources.ApplyResources(this.lblDay_07, "lblDay_07");
      this.lblDay_07.Name = "lblDay_07";
      // 
      // lblDay_06
      // 
      resources.ApplyResources(this.lblDay_06, "lblDay_06");
      this.lblDay_06.Name = "lblDay_06";
      // 
      // lblDay_05
      // 
      resources.ApplyResources(this.lblDay_05, "lblDay_05");
      this.lblDay_05.Name = "lblDay_05";
      // 
      // lblDay_03
      // 
      resources.ApplyResources(this.lblDay_03, "lblDay_03");
      this.lblDay_03.Name = "lblDay_03";
      // 
      // lblDay_04
      // 
      resources.ApplyResources(this.lblDay_04, "lblDay_04");
      this.lblDay_04.Name = "lblDay_04";
      // 
      // lblDay_02
      // 
      resources.ApplyResources(this.lblDay_02, "lblDay_02");
      this.lblDay_02.Name = "lblDay_02";
      // 
      // lblDay_01
      // 
      resources.ApplyResources(this.lblDay_01, "lblDay_01");
      this.lblDay_01.Name = "lblDay_01";
      // 
      // lblHour_23
      // 
      resources.ApplyResources(this.lblHour_23, "lblHour_23");
      this.lblHour_23.Name = "lblHour_23";
      // 
      // lblHour_22
      // 
      resources.ApplyResources(this.lblHour_22, "lblHour_22");
      this.lblHour_22.Name = "lblHour_22";
      // 
      // lblHour_21
      // 
      resources.ApplyResources(this.lblHour_21, "lblHour_21");
      this.lblHour_21.Name = "lblHour_21";
      // 
      // lblHour_20
      // 
      resources.ApplyResources(this.lblHour_20, "lblHour_20");
      this.lblHour_20.Name = "lblHour_20";
      // 
      // lblHour_19
      // 
      resources.ApplyResources(this.lblHour_19, "lblHour_19");
      this.lblHour_19.Name = "lblHour_19";
      // 
      // lblHour_18
      // 
      resources.ApplyResources(this.lblHour_18, "lblHour_18");
      this.lblHour_18.Name = "lblHour_18";
      // 
      // lblHour_17
      // 
      resources.ApplyResources(this.lblHour_17, "lblHour_17");
      this.lblHour_17.Name = "lblHour_17";
      // 
      // lblHour_16
      // 
      resources.ApplyResources(this.lblHour_16, "lblHour_16");
      this.lblHour_16.Name = "lblHour_16";
      // 
      // lblHour_15
      // 
      resources.ApplyResources(this.lblHour_15, "lblHour_15");
      this.lblHour_15.Name = "lblHour_15";
      // 
      // lblHour_14
      // 
      resources.ApplyResources(this.lblHour_14, "lblHour_14");
      this.lblHour_14.Name = "lblHour_14";
      // 
      // lblHour_13
      // 
      resources.ApplyResources(this.lblHour_13, "lblHour_13");
      this.lblHour_13.Name = "lblHour_13";
      // 
      // lblHour_12
      // 
      resources.ApplyResources(this.lblHour_12, "lblHour_12");
      this.lblHour_12.Name = "lblHour_12";
      // 
      // lblHour_11
      // 
      resources.ApplyResources(this.lblHour_11, "lblHour_11");
      this.lblHour_11.Name = "lblHour_11";
      // 
      // lblHour_10
      // 
      resources.ApplyResources(this.lblHour_10, "lblHour_10");
      this.lblHour_10.Name = "lblHour_10";
      // 
      // lblHour_09
      // 
      resources.ApplyResources(this.lblHour_09, "lblHour_09");
      this.lblHour_09.Name = "lblHour_09";
      // 
      // lblHour_08
      // 
      resources.ApplyResources(this.lblHour_08, "lblHour_08");
      this.lblHour_08.Name = "lblHour_08";
      // 
      // lblHour_07
      // 
      resources.ApplyResources(this.lblHour_07, "lblHour_07");
      this.lblHour_07.Name = "lblHour_07";
      // 
      // lblHour_06
      // 
      resources.ApplyResources(this.lblHour_06, "lblHour_06");
      this.lblHour_06.Name = "lblHour_06";
      // 
      // lblHour_05
      // 
      resources.ApplyResources(this.lblHour_05, "lblHour_05");
      this.lblHour_05.Name = "lblHour_05";
      // 
      // lblHour_04
      // 
      resources.ApplyResources(this.lblHour_04, "lblHour_04");
      this.lblHour_04.Name = "lblHour_04";
      // 
      // lblHour_03
      // 
      resources.ApplyResources(this.lblHour_03, "lblHour_03");
      this.lblHour_03.Name = "lblHour_03";
      // 
      // lblHour_02
      // 
      resources.ApplyResources(this.lblHour_02, "lblHour_02");
      this.lblHour_02.Name = "lblHour_02";
      // 
      // lblHour_01
      // 
      resources.ApplyResources(this.lblHour_01, "lblHour_01");
      this.lblHour_01.Name = "lblHour_01";
      // 
      // lblHour_00
      // 
      resources.ApplyResources(this.lblHour_00, "lblHour_00");
      this.lblHour_00.Name = "lblHour_00";
      // 
      // btnMinimize
      // 
      this.btnMinimize.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
      this.btnMinimize.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
      this.btnMinimize.FlatAppearance.BorderSize = 0;
      this.btnMinimize.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
      this.btnMinimize.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
      this.btnMinimize.ForeColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.btnMinimize, "btnMinimize");
      this.btnMinimize.Name = "btnMinimize";
      this.mainToolTip.SetToolTip(this.btnMinimize, resources.GetString("btnMinimize.ToolTip"));
      this.btnMinimize.UseVisualStyleBackColor = false;
      this.btnMinimize.Click += new System.EventHandler(this.btnMinimize_Click);
      // 
      // btnExit
      // 
      this.btnExit.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
      this.btnExit.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
      this.btnExit.FlatAppearance.BorderSize = 0;
      this.btnExit.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
      this.btnExit.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
      this.btnExit.ForeColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.btnExit, "btnExit");
      this.btnExit.Name = "btnExit";
      this.mainToolTip.SetToolTip(this.btnExit, resources.GetString("btnExit.ToolTip"));
      this.btnExit.UseVisualStyleBackColor = false;
      this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
      // 
      // lblMonth
      // 
      this.lblMonth.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
      this.lblMonth.ForeColor = System.Drawing.Color.Red;
      resources.ApplyResources(this.lblMonth, "lblMonth");
      this.lblMonth.Name = "lblMonth";
      // 
      // monoPlayerTimer
      // 
      this.monoPlayerTimer.Tick += new System.EventHandler(this.monoPlayerTimer_Tick);
      // 
      // notifyIcon
      // 
      resources.ApplyResources(this.notifyIcon, "notifyIcon");
      this.notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.TrayIconMouseClick);
      // 
      // MonthGridPlayerForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(115)))), ((int)(((byte)(115)))), ((int)(((byte)(115)))));
      this.Controls.Add(this.splitContainer);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.Name = "MonthGridPlayerForm";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MonthGridPlayerForm_FormClosing);
      this.Load += new System.EventHandler(this.MonthGridPlayerForm_Load);
      this.splitContainer.Panel1.ResumeLayout(false);
      this.splitContainer.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
      this.splitContainer.ResumeLayout(false);
      this.deviceListContextMenu.ResumeLayout(false);
      this.panMonoPlayer.ResumeLayout(false);
      this.panMonoPlayer.PerformLayout();
      this.monoVideoPanelContextMenu.ResumeLayout(false);
      this.panMainGrid.ResumeLayout(false);
      this.panMainGrid.PerformLayout();
      this.panGridDay.ResumeLayout(false);
      this.panGridDay.PerformLayout();
      this.panGridMonth.ResumeLayout(false);
      this.panGridMonth.PerformLayout();
      this.ResumeLayout(false);
    }
    #endregion

    #endregion PanMonoPlayer (Player interface) procedures



    /// <summary>
    /// Opens the settings dialog with the current values, copies back only what changed, and writes
    /// the settings only when something changed.
    /// </summary>
    private void btnSettings_Click(object sender, EventArgs e)
    {
      try
      {
        // The dialog is told whether PlayFiles fixed the data source.
        Peldatro.FilePlayer.ApplicationSettingsForm form = new Peldatro.FilePlayer.ApplicationSettingsForm(isFixedDataSourceMode);
        form.captureFrameFolder = applicationSettings.CaptureFrameFolder;
        form.monitorNumber = applicationSettings.MonitorNumber;
        form.printerSelect = applicationSettings.PrinterSelect;
        form.isOsdOn = applicationSettings.OsdOn;
        // Storage is created here if needed, so its settings can be shown in the dialog.
        if (this.recordStorage == null)
        {
          this.recordStorage = new Peldatro.RecordStorage.RecordStorage(applicationSettings.RecordStorageSettings);
        }
        form.recordStorageSettings = recordStorage.Settings;

        form.culture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
        if (form.ShowDialog(this) == DialogResult.OK)
        {
          bool isSettingsChanged = false;
          bool IsChannelListUpdate = false;
          if (applicationSettings.CaptureFrameFolder != form.captureFrameFolder)
          {
            isSettingsChanged = true;
            applicationSettings.CaptureFrameFolder = form.captureFrameFolder;
          }
          // A new monitor moves and resizes the form at once.
          if (applicationSettings.MonitorNumber != (int)form.monitorNumber)
          {
            isSettingsChanged = true;
            applicationSettings.MonitorNumber = (int)form.monitorNumber;
            this.SetControlsAlignment(applicationSettings.MonitorNumber);
          }
          if (applicationSettings.PrinterSelect != form.printerSelect)
          {
            isSettingsChanged = true;
            applicationSettings.PrinterSelect = form.printerSelect;
          }
          if (applicationSettings.OsdOn != form.isOsdOn)
          {
            isSettingsChanged = true;
            applicationSettings.OsdOn = form.isOsdOn;
            if (this.framePresentController != null)
              this.framePresentController.IsOsdOn = applicationSettings.OsdOn;
            osdOnMenuItem.Enabled = !applicationSettings.OsdOn;
            osdOffMenuItem.Enabled = applicationSettings.OsdOn;
          }

          // Changed storage registration settings count as a change and trigger the channel-list
          // reload below.
          IsChannelListUpdate = form.recordStorageSettings.IsRegFilesSettingsChanged;

          isSettingsChanged |= IsChannelListUpdate;
          if (isSettingsChanged)
          {
            applicationSettings.Write();
          }
          // The change notice is shown in both the old and new languages. Messages.Culture is
          // switched briefly to read the new text.
          if (!form.culture.Equals(Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture))
          {
            // Raised before the culture changes.
            AppEvents.OnLanguageChanged(null);
            Messages.Culture = form.culture;
            string messageInNewCulture = Messages.LanguageChangeMessage;
            Messages.Culture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            MessageBox.Show(Messages.LanguageChangeMessage + "\n\n" + messageInNewCulture, Messages.Attention);
            Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture = form.culture;
            Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture = form.culture;
          }
          // Reloaded after the settings are written, since storage settings may add or remove
          // channels.
          if (IsChannelListUpdate)
            this.LoadChannelsList();
        }
      }
      catch (Exception ex)
      {
        ExceptionManager.Publish(ex);
      }
      finally
      {
        tvDeviceList.Focus();
      }
    }

    /// <summary>
    /// Exports through the controller. Errors are published and focus returns to the tree.
    /// </summary>
    private void btnSave_Click(object sender, System.EventArgs e)
    {
      if (this.panMonoPlayer.Enabled)
      {
        try
        {
          this.framePresentController.Export();
        }
        catch (Exception ex)
        {
          ExceptionManager.Publish(ex);
        }
        finally
        {
          tvDeviceList.Focus();
        }
      }
    }

    private void btnAudio_Click(object sender, System.EventArgs e)
    {
      // RunWorkerAsync returns at once, so the audio preparation runs in the background while the
      // toggle below happens.
      VisualComponents.Dialogs.AsyncPrepareAudioService().RunWorkerAsync();

      this.isAudioOn = !this.isAudioOn;
      this.SwitchAudio(this.isAudioOn);
      tvDeviceList.Focus();
    }

    /// <summary>
    /// Sets the controller's audio state, enables the volume scale only while audio is on, and
    /// swaps the button image.
    /// </summary>
    private void SwitchAudio(bool on)
    {
      if (this.framePresentController != null)
        this.framePresentController.IsAudioOn = on;

      this.volumeScale.Enabled = on;
      if (on)
      {
        this.btnAudio.BackgroundImage = FormResources.audioOn;
      }
      else
      {
        this.btnAudio.BackgroundImage = FormResources.audioOff;
      }

    }

    /// <summary>
    /// Returns to 1x and re-applies audio if it was on.
    /// </summary>
    private void btnRate_Click(object sender, EventArgs e)
    {
      if (this.playRate != 1)
      {
        this.playRate = 1;
        // The controller and the rate scale return to 1x together.
        this.framePresentController.PlayRate = 1;
        this.rateScale.SetFingerPosition("1");
        // Audio that was on is applied again.
        if (this.isAudioOn)
          this.SwitchAudio(this.isAudioOn);
        this.btnAudio.Enabled = true;
      }
    }

    /// <summary>
    /// Capture works only while the player is shown. The second argument is the inverse of the
    /// printer setting.
    /// </summary>
    private void btnCapture_Click(object sender, System.EventArgs e)
    {
      if (!this.panMonoPlayer.Visible)
      {
        return;
      }
      try
      {
        this.framePresentController.CapturePicture(applicationSettings.CaptureFrameFolder,
          !applicationSettings.PrinterSelect);
      }
      catch (Exception ex)
      {
        ExceptionManager.Publish(ex);
      }
      finally
      {
        tvDeviceList.Focus();
      }
    }

    /// <summary>
    /// Errors from starting are published, and focus goes back to the tree.
    /// </summary>
    private void btnPlayForward_Click(object sender, System.EventArgs e)
    {
      try
      {
        this.AutoPresentStart();
      }
      catch (Exception ex)
      {
        ExceptionManager.Publish(ex);
      }
      finally
      {
        tvDeviceList.Focus();
      }
    }

    /// <summary>
    /// Shows pause and disables stepping while playing.
    /// </summary>
    private void AutoPresentStart()
    {
      try
      {
        this.btnPlayForward.Enabled =
          this.btnPlayForward.Visible = false;
        if (framePresentController != null)
          this.framePresentController.Start();
        // The position timer starts with playback and updates the labels while the player panel is
        // visible.
        this.monoPlayerTimer.Start();
        this.btnPause.Enabled = this.btnPause.Visible = true;
        this.btnStepForward.Enabled = this.btnStepBackward.Enabled = false;
      }
      catch (Exception e)
      {
        this.btnPlayForward.Enabled =
          this.btnPlayForward.Visible = false;
        // The failure goes on to the caller after the play button has been hidden.
        throw e;
      }
    }

    private void btnPause_Click(object sender, System.EventArgs e)
    {
      try
      {
        this.AutoPresentPause();
      }
      catch (Exception ex)
      {
        ExceptionManager.Publish(ex);
      }
      finally
      {
        tvDeviceList.Focus();
      }
    }

    /// <summary>
    /// Buttons are changed through Invoke because this is also called from the controller's
    /// bound-reached callback. If pausing fails, the pause button is shown again.
    /// </summary>
    protected void AutoPresentPause()
    {
      try
      {
        // Invoke runs the delegate on the UI thread and waits for it to finish.
        this.btnPause.Invoke(new MethodInvoker(delegate
        {
          this.btnPause.Enabled =this.btnPause.Visible= false;
        }));
        // The controller may not exist yet.
        if (this.framePresentController != null)
          this.framePresentController.Pause();
        
        this.btnPlayForward.Invoke(new MethodInvoker(delegate
        {
          this.btnPlayForward.Enabled = this.btnPlayForward.Visible = true;
        }));

        this.btnStepForward.Invoke(new MethodInvoker(delegate
        {
          this.btnStepForward.Enabled = this.btnStepBackward.Enabled = true;
        }));
      }
      catch (Exception e)
      {
        this.btnPause.Invoke(new MethodInvoker(delegate
        {
          this.btnPause.Enabled = this.btnPause.Visible= true;
        }));
        throw e;
      }
    }

    /// <summary>
    /// Shows the next frame. The step buttons are enabled only while playback is paused.
    /// </summary>
    private void btnStepForward_Click(object sender, System.EventArgs e)
    {
      try
      {
        framePresentController.PresentNext();
      }
      catch (Exception ex)
      {
        ExceptionManager.Publish(ex);
      }
      finally
      {
        tvDeviceList.Focus();
      }
    }

    /// <summary>
    /// Shows the previous frame.
    /// </summary>
    private void btnStepBackward_Click(object sender, System.EventArgs e)
    {
      try
      {
        framePresentController.PresentPrevious();
      }
      catch (Exception ex)
      {
        ExceptionManager.Publish(ex);
      }
      finally
      {
        tvDeviceList.Focus();
      }
    }


    /// <summary>
    /// Shows the stream's file structure for the period of the last selected node: a month, a day
    /// or an interval.
    /// </summary>
    private void fileStructureMenuItem_Click(object sender, System.EventArgs e)
    {
      if (this.sourceStream != null)
      {
        SourceStreamForm form = new SourceStreamForm();
        TimeSpanBound period = null;
        // Level 0 leaves the period null.
        switch (lastSelectedNode.Level)
        {
          case 1:
            DateTime monthStart = ((DateTime)lastSelectedNode.Tag).Date;
            DateTime monthEnd = monthStart.AddMonths(1).AddSeconds(-1);
            period = new TimeSpanBound(monthStart, monthEnd);
            break;
          case 2:
            DateTime dayStart = ((DateTime)lastSelectedNode.Tag).Date;
            DateTime dayEnd = dayStart.AddDays(1).AddSeconds(-1);
            period = new TimeSpanBound(dayStart, dayEnd);
            break;
          case 3:
            period = (TimeSpanBound)lastSelectedNode.Tag;
            break;
        }
        form.ShowDialog(this.sourceStream, period);
      }
    }

    private void osdOnMenuItem_Click(object sender, System.EventArgs e)
    {
      this.OsdEnabledSwitch(true);
    }

    private void osdOffMenuItem_Click(object sender, System.EventArgs e)
    {
      this.OsdEnabledSwitch(false);
    }

    private void OsdEnabledSwitch(bool isOsdEnabled)
    {
      // The controller and the setting change before the write. The menu items switch only after
      // the write succeeds.
      this.framePresentController.IsOsdOn = applicationSettings.OsdOn = isOsdEnabled;
      try
      {
        applicationSettings.Write();
        this.osdOnMenuItem.Enabled = !isOsdEnabled;
        this.osdOffMenuItem.Enabled = isOsdEnabled;
      }
      catch (Exception ex)
      {
        ExceptionManager.Publish(ex);
      }
    }

    /// <summary>
    /// Close raises FormClosing, which does the teardown.
    /// </summary>
    private void btnExit_Click(object sender, EventArgs e)
    {
      Close();
    }

    #region Standard components

    #region DeviceListTreeViewSorter

    /// <summary>
    /// Compares two sibling nodes according to the kind of tag they carry. It is attached to the
    /// tree in Load.
    /// </summary>
    private class DeviceListTreeViewSorter : IComparer
    {
      #region IComparer Members

      /// <summary>
      /// Devices are ordered by IP text, then by channel. Months, days and intervals are ordered
      /// newest first because Y is compared to X.
      /// </summary>
      public int Compare(object x, object y)
      {
        TreeNode XNode = x as TreeNode;
        TreeNode YNode = y as TreeNode;

        if (YNode.Tag is ConString && XNode.Tag is ConString)
        {
          // Equal connection strings compare as equal whatever their titles are.
          if (((ConString)XNode.Tag).Equals((ConString)YNode.Tag))
          {
            return 0;
          }
          // Addresses are compared as text, so their order is string order, not numeric order.
          int res = string.Compare(ToolsClass.IPtoString(((ConString)XNode.Tag).ip),
            ToolsClass.IPtoString(((ConString)YNode.Tag).ip));
          if (res == 0)
          {
            res = ((ConString)XNode.Tag).channel.CompareTo(((ConString)YNode.Tag).channel);
          }
          return res;
        }
        else if (YNode.Tag is DateTime && XNode.Tag is DateTime)
          return DateTime.Compare((DateTime)YNode.Tag, (DateTime)XNode.Tag);
        else if (YNode.Tag is TimeSpanBound && XNode.Tag is TimeSpanBound)
          return ((TimeSpanBound)YNode.Tag).CompareTo((TimeSpanBound)XNode.Tag);
        // Nodes with mixed or missing tags, such as placeholders, are ordered by their text.
        return string.Compare(XNode.Text, YNode.Text);
      }

      #endregion
    }

    #endregion DeviceListTreeViewSorter

    #region TimeIntervalLabel

    /// <summary>
    /// A recording bar that follows the mouse. It draws a vertical marker at the mouse x and maps
    /// that x to a time within its span.
    /// </summary>
    private class TimeIntervalLabel : Label
    {
      /// <summary>
      /// True while the mouse is over the bar; keyboard focus plays no part.
      /// </summary>
      bool isFocused;

      DateTime lowBound = DateTime.MinValue;
      DateTime highBound = DateTime.MinValue;

      /// <summary>
      /// Marker x in label coordinates, or -1 while the mouse is outside.
      /// </summary>
      int fingerPos = -1;
      /// <summary>
      /// Maps the mouse X linearly onto the label's time span. On a 10:00:00–10:59:59 label 500 px
      /// wide, x = 250 gives 10:29:59.5. Returns DateTime.MinValue unless the mouse is over the
      /// label.
      /// </summary>
      public DateTime CurrentTime
      {
        get
        {
          if ((this.lowBound == DateTime.MinValue) || (this.highBound == DateTime.MinValue) || !this.isFocused)
            return DateTime.MinValue;
          else
            return this.lowBound.AddMilliseconds((this.highBound - this.lowBound).TotalMilliseconds * this.PointToClient(Control.MousePosition).X / this.Width);
        }
      }
      /// <summary>
      /// fingerPos is in label coordinates, so adding Left gives a position in the grid panel.
      /// </summary>
      public int FingerPos { get { return this.Left + fingerPos; } }

      /// <summary>
      /// The bounds are fixed for the life of the bar.
      /// </summary>
      public TimeIntervalLabel(DateTime lowBound, DateTime highBound)
      {
        this.lowBound = lowBound;
        this.highBound = highBound;
      }

      /// <summary>
      /// The marker is drawn over the normal label only while the mouse is inside.
      /// </summary>
      protected override void OnPaint(PaintEventArgs e)
      {
        base.OnPaint(e);
        if (this.isFocused)
        {
          e.Graphics.DrawLine(
            Pens.Black,
            new Point(this.fingerPos, 0),
            new Point(this.fingerPos, this.Height));
        }
      }

      protected override void OnMouseEnter(EventArgs e)
      {
        this.isFocused = true;
        // isFocused is set before the base call so MouseEnter handlers already get a valid
        // CurrentTime.
        this.fingerPos = this.PointToClient(Control.MousePosition).X;
        this.Invalidate();
        base.OnMouseEnter(e);
      }

      protected override void OnMouseMove(MouseEventArgs e)
      {
        // MouseMove subscribers are told only of a real move that stays inside the label.
        if ((e.X != fingerPos) && (e.X >= 0) && (e.X <= Width - 1))
        {
          this.fingerPos = e.X;
          this.Invalidate();
          base.OnMouseMove(e);
        }
      }

      /// <summary>
      /// Leaving removes the marker and makes CurrentTime return MinValue.
      /// </summary>
      protected override void OnMouseLeave(EventArgs e)
      {
        this.isFocused = false;
        this.fingerPos = -1;
        this.Invalidate();
        base.OnMouseLeave(e);
      }
    }

    #endregion TimeIntervalLabel
    #endregion Standard components

    /// <summary>
    /// Delegates used to run form methods on the UI thread through Invoke.
    /// </summary>
    private delegate void SetMessageLocationDelegate(object location);

    private delegate void SimpleExecuteDelegate();

    private delegate void UpdateTreeViewHandler(DataTable files,
      TreeNode curNode);

    /// <summary>
    /// The out parameter carries the selected node back to the timer thread.
    /// </summary>
    private delegate void GetSelectedTreeViewNodeHandler(out TreeNode curNode);
  }
}
