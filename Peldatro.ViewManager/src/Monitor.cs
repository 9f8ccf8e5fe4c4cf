/*
 * Binds one physical screen to a borderless form, a pool of view lists built from layout
 * templates, and a shared table of camera players, and keeps all of them in step with the
 * configuration tables held by ViewManager. The expected order is the constructor, which resolves
 * the screen, then LoadSettings, which reads or creates the Monitor row and picks a view list,
 * then SetMainForm, which sizes the form by aspect ratio and attaches the chosen list. From then
 * on CheckCamerasOnViewList matches the CameraMonitor rows of the current group against the views,
 * writes CameraMonitorView rows, and starts or stops view rendering on tasks tracked by a
 * cancellation token. Players are created once per camera connection and shared through
 * playerTable under playerTableLock. They leave that table when a connection is disposed, a view
 * clears its player, or a player reports a critical error, and they are then disposed on a
 * background task.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Peldatro.CamManager;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Windows.Forms;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using Peldatro.ApplicationEnviroment;
using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.AudioVideoFormats;
using Peldatro.Player;
using Peldatro.WaveWrapper;
using VideoSource;
using System.Runtime.InteropServices;
namespace Peldatro.ViewManager
{
    public partial class Monitor
    {
        #region Delegates
        /// <summary>
        /// Signature of ViewSelected, raised through OnViewSelecting whenever the current view list
        /// reports that one of its views is being selected.
        /// </summary>
        public delegate void ViewSelectedHandler(Monitor sender, IAMView selectedView);
        #endregion Delegates

        #region Fields
        /// <summary>
        /// Resolution the form is laid out at. ParseLoadedData loads it from the Monitor row and
        /// shrinks it to the hardware mode when the stored value is larger in either dimension.
        /// </summary>
        private VideoResolution resolution = new VideoResolution();
        /// <summary>
        /// Resolution saved by SetResolution but not applied to the layout. NewResolution falls
        /// back to the field above while this one is empty.
        /// </summary>
        private VideoResolution newResolution= new VideoResolution();
        /// <summary>
        /// Set at the start of Dispose so that GetPlayer stops creating players while the table is
        /// being torn down.
        /// </summary>
        private bool disposing = false;
        private int monitorID;
        /// <summary>
        /// Mirrors the form's shown state and the Visible column. Show and Hide change it, and
        /// CheckCamerasOnViewList reads it to decide whether a second form must be created.
        /// </summary>
        private bool visible;
        /// <summary>
        /// Every ViewList loaded for this monitor. Lists are looked up here by template name or
        /// MonitorViewListID, so a layout is built and subscribed to once and then reused.
        /// </summary>
        private List<ViewList> viewListPool;
        private Form mainForm;
        /// <summary>
        /// Changed only through the CurrentViewList setter, which also moves the previous value
        /// into oldCurrentViewList.
        /// </summary>
        private ViewList currentViewList;
        /// <summary>
        /// The list that was current before the last switch. A double click in a single view
        /// returns to it, and CheckCamerasOnViewList deactivates its views.
        /// </summary>
        private ViewList oldCurrentViewList;
        /// <summary>
        /// Guards playerTable. Every read or write of the table in this class takes it, and
        /// PlayerTableRemovePlayer relies on Monitor locks being re-entrant when it is called from
        /// inside an already held lock.
        /// </summary>
        private object playerTableLock = new object();
        /// <summary>
        /// One player per camera connection, shared by every view that shows the same connection.
        /// GetPlayer adds entries and PlayerTableRemovePlayer or Dispose removes them.
        /// </summary>
        private Dictionary<CamConnection, IAMPlayer> playerTable;
        private bool fullScreenMode;
        /// <summary>
        /// Video panel size saved on entering full screen so that the next FullScreenModeSet call
        /// can restore it.
        /// </summary>
        private Size oldParentSize = new Size(0, 0);

        /// <summary>
        /// Camera of the last selected view. After a layout switch, LoadViewList selects the view
        /// that shows this camera, so the selection follows the camera across layouts.
        /// </summary>
        private IAMCamera selectedOldCam;
        /// <summary>
        /// True only while ViewList_ViewDoubleClick switches into the single-view layout. While it
        /// is set, LoadViewList does not raise the change itself, and OnCurViewListChanged switches
        /// view states directly instead of running CheckCamerasOnViewList.
        /// </summary>
        private bool manualCameraSet = false;

        /// <summary>
        /// Replaced on every layout switch. The previous source is cancelled when the task it feeds
        /// is still running, so a newer switch can stop an older one.
        /// </summary>
        private CancellationTokenSource tokenSource;
        /// <summary>
        /// Task returned by SetAllViewsState for the newest switch. Continuations clear it with
        /// CompareExchange only if it still holds their own task, and ViewListSwitching stays true
        /// until then.
        /// </summary>
        private Task SetListViewsT;

        /// <summary>
        /// Win32 call used by the two screen helpers at the end of the class. Mode number -1 is
        /// ENUM_CURRENT_SETTINGS, so it reports the display's active mode.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool EnumDisplaySettings(string lpszDeviceName, int iModeNum,ref DEVMODE lpDevMode);
        #endregion Fields

        #region Events

        

        /// <summary>
        /// Each add accessor removes the handler before adding it, so subscribing the same delegate
        /// twice leaves one registration. lock(this) makes the remove-then-add pair atomic against
        /// other subscribers. The same pattern is repeated for the other three events.
        /// </summary>
        public event CurViewListChangedHandler CurViewListChanged
        {
            add
            {
                lock (this)
                {
                    this.curViewListChanged -= value;
                    this.curViewListChanged += value;
                }
            }
            remove
            {
                lock (this)
                    this.curViewListChanged -= value;
            }
        }
        /// <summary>
        /// Raised from OnCurViewListChanged with the monitor ID and the old and new lists, either
        /// at once or after the view state task completes.
        /// </summary>
        private CurViewListChangedHandler curViewListChanged;

        
        /// <summary>
        /// Raised from ViewList_ViewSelecting before selectedOldCam is updated.
        /// </summary>
        public event ViewSelectedHandler ViewSelected
        {
            add
            {
                lock (this)
                {
                    this.viewSelected -= value;
                    this.viewSelected += value;
                }
            }
            remove
            {
                lock (this)
                    this.viewSelected -= value;
            }
        }
        private ViewSelectedHandler viewSelected;

        /// <summary>
        /// Forwarded from the view lists. The CancelEventArgs object is passed through unchanged,
        /// so a handler can mark the camera change as cancelled for the list that raised it.
        /// </summary>
        public event SelectedCameraChangedHandler SelectedCameraChanged
        {
            add
            {
                lock (this)
                {
                    this.selectedCameraChanged -= value;
                    this.selectedCameraChanged += value;
                }
            }
            remove
            {
                lock (this)
                    this.selectedCameraChanged -= value;
            }
        }
        private SelectedCameraChangedHandler selectedCameraChanged;

        /// <summary>
        /// Raised from OnDisposed as the last step of Dispose, after players and view lists are
        /// disposed.
        /// </summary>
        public event DisposeEventHandler Disposed
        {
            add
            {
                lock (this)
                {
                    this.disposed -= value;
                    this.disposed += value;
                }
            }
            remove
            {
                lock (this)
                    this.disposed -= value;
            }
        }
        private DisposeEventHandler disposed;
        #endregion Events

        #region Props

        /// <summary>
        /// Becomes true in OnDisposed, after the players and view lists have been disposed.
        /// </summary>
        public bool IsDisposed
        {
            get;
            private set;
        }

        public int MonitorID
        {
            get { return this.monitorID; }
        }

        /// <summary>
        /// True from the start of a double-click layout switch until its view state task finishes.
        /// ViewList_ViewDoubleClick ignores further double clicks while it is set.
        /// </summary>
        public bool ViewListSwitching
        {
            get;
            private set;
        }

        /// <summary>
        /// Screen chosen by the index passed to the constructor. The constructor throws when no
        /// screen matches, so this is non-null on every constructed instance.
        /// </summary>
        public Screen HardwareMonitor
        {
            get; private set;
        }

        /// <summary>
        /// Queried from the display driver on every read and not cached, so it follows display mode
        /// changes.
        /// </summary>
        public VideoResolution HardwareResolution
        {
            get
            {
                Size screenSize = GetHardwareScreenResolution(this.HardwareMonitor);
                return new VideoResolution(screenSize);
            }

        }

        /// <summary>
        /// Result of CheckOnWide on the loaded resolution. It selects the wide or standard default
        /// templates and decides whether a saved view list is loaded or replaced.
        /// </summary>
        public bool isWide
        {
            get; private set;
        }

        public bool Visible
        {
            get { return visible; }
        }

        public VideoResolution Resolution
        {
            get { return resolution; }
        }
        public VideoResolution NewResolution
        {
            get
            {
                // Returns the saved but unapplied resolution when SetResolution has stored one,
                // otherwise the resolution in use.
                return newResolution.IsEmpty == true ? resolution : newResolution;
            }
        }

        public List<ViewList> GetViewListPool
        {
            // Returns the pool itself, so callers see, and can change, the lists this monitor
            // reuses.
            get { return viewListPool; }
        }


        public Form MonitorForm
        {
            get
            {
                return mainForm;
            }
        }

        public ViewList CurrentViewList
        {
            get
            {
                return this.currentViewList;
            }
            // On a real change, the previous list moves to OldCurrentViewList, where its IsCurrent
            // flag is cleared, and the new list gets IsCurrent set. Assigning the current value
            // again does nothing.
            private set
            {
                if (this.currentViewList != value)
                {
                    this.OldCurrentViewList = this.currentViewList;
                    this.currentViewList = value;
                    if (this.currentViewList != null)
                    {
                        this.currentViewList.IsCurrent =true;
                    }
                }

            }
        }

        public ViewList OldCurrentViewList
        {
            get
            {
                return this.oldCurrentViewList;
            }
            // Clearing IsCurrent here keeps at most the current list flagged as current after each
            // switch.
            private set
            {
                if (this.oldCurrentViewList != value)
                {
                    this.oldCurrentViewList = value;
                    if (this.OldCurrentViewList != null)
                    {
                        this.OldCurrentViewList.IsCurrent=false;
                    }

                }

            }
        }

        public bool FullScreenMode
        {
            get { return fullScreenMode; }
        }

        public IAMCamera SelectedCamera
        {
            // Null whenever no view list has been loaded yet.
            get
            {
                if (this.CurrentViewList != null)
                    return this.CurrentViewList.SelectedCamera;
                else return null;
            }
        }
        #endregion Props

        #region Creating, Loading and Setting functions
        /// <summary>
        /// Only resolves the screen and creates empty collections. Settings, the view list and the
        /// form come later through LoadSettings and SetMainForm.
        /// </summary>
        public Monitor(int MonitorNum)
        {
            monitorID = MonitorNum;
            viewListPool = new List<ViewList>();
            HardwareMonitor = ToolsClass.GetScreenFromIndex(monitorID);
            playerTable = new Dictionary<CamConnection, IAMPlayer>();
            if (HardwareMonitor == null)
            {
                // The collections are created before this check, but the exception means the
                // caller never receives the half-built monitor.
                throw new MonitorCreateException(monitorID);
            }
        }

        /// <summary>
        /// Any exception from ParseLoadedData is published and not rethrown. The monitor then keeps
        /// whatever resolution and view list were set before the failure.
        /// </summary>
        public void LoadSettings()
        {
            try
            {
                ParseLoadedData();
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(new MonitorLoadException(this.monitorID, e));
            }
        }

        public void SaveSettings()
        {
            // Persists panel-to-camera assignments of the current list only. Other pooled lists
            // are saved when OnCurViewListChanged switches away from them.
            this.SaveCameraPosition(this.currentViewList);
        }

        /// <summary>
        /// Reads this monitor's row from the Monitor table, or creates one, fixes the resolution
        /// and visibility, and then restores the saved view list or falls back to the default
        /// template.
        /// </summary>
        private void ParseLoadedData()
        {
            DataRow MonitorRow = ViewManager.instance.GetTableRow("Monitor", "MonitorID = " + this.monitorID.ToString());
            if (MonitorRow != null)
            {
                if (MonitorRow.Table.Columns.Contains("Resolution"))
                {
                    resolution = new VideoResolution(MonitorRow["resolution"].ToString());
                    Size hardwareResolution = GetHardwareScreenResolution(this.HardwareMonitor);
                    // Example: a stored 1920x1080 on a screen running 1280x1024 fails the height
                    // test (1024 < 1080), so 1280x1024 is used instead and written back to the
                    // row.
                    if (hardwareResolution.Width < resolution.Width || hardwareResolution.Height < resolution.Height)
                    {
                        resolution = new VideoResolution(hardwareResolution);
                        MonitorRow["resolution"] = resolution.Representation;
                        ViewManager.instance.SyncData(new string[] { "Monitor" });
                    }
                }
                else
                {
                    resolution = this.HardwareResolution;
                }
                if (MonitorRow.Table.Columns.Contains("Visible"))
                {
                    // An empty Visible cell counts as visible, so only an explicit false keeps the
                    // monitor hidden.
                    visible = (MonitorRow["Visible"] == DBNull.Value || Convert.ToBoolean(MonitorRow["Visible"]) == true) ? true : false;
                }
            }
            else
            {
                // With no row the hardware mode is used, and the new row is saved with visible
                // still at its default false.
                resolution = this.HardwareResolution;
                ViewManager.instance.AddTableRow("Monitor",(row) =>{
                    if (row.Table.Columns.Contains("Resolution"))
                        {
                            row["Resolution"]=resolution.Representation;
                        }

                    if (row.Table.Columns.Contains("MonitorID"))
                    {
                        row["MonitorID"]=this.monitorID;
                    }
                    if (row.Table.Columns.Contains("Visible"))
                    {
                        row["Visible"]=visible;
                    }
                   } 
                );
                ViewManager.instance.SyncData(new string[] { "Monitor" });

            }
            // Must be computed before any view list is loaded, because LoadViewList(int) and
            // LoadDefaultSettings both branch on it.
            isWide = CheckOnWide(resolution);
            // A MonitorView row for this monitor means layouts were saved before, so the last one
            // is restored; otherwise a default template is loaded.
            if (ViewManager.instance.FindTableRow("MonitorView", "MonitorID = "+this.monitorID.ToString()))
            {
                LoadCurrentView();
            }
            else
            {
                LoadDefaultSettings();
            }
        }

        private void LoadDefaultSettings()
        {
            // Defaults to the 3x2 wide template on wide screens and the 2x2 template otherwise.
            if (isWide)
            {
                LoadViewList("VT3x2Wide");
            }
            else
            {
                LoadViewList("VT2x2");
            }
        }

        /// <summary>
        /// Counts ratios from 1.25 up to but not including 1.6 as not wide and every other ratio as
        /// wide. Examples: 1280x1024 = 1.25 and 1024x768 = 1.333 are not wide; 1920x1200 = 1.6 and
        /// 1920x1080 = 1.778 are wide. Ratios below 1.25 also return true, and a zero height gives
        /// an infinite or NaN ratio that fails the first test and also returns true.
        /// </summary>
        public bool CheckOnWide(VideoResolution resolution)
        {
            if ((((float)resolution.Width / (float)resolution.Height) >= 1.25) && (((float)resolution.Width / (float)resolution.Height) < 1.6))//if resolution wide or default notwide
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Must run after LoadSettings, because it lays out the form from resolution and then
        /// attaches CurrentViewList. With no current list, the final LoadViewList call throws
        /// ViewListBuildException.
        /// </summary>
        public void SetMainForm(Form mainForm)
        {
            this.mainForm = mainForm;
            if (this.mainForm != null)
            {
                // Manual start position makes the form honor the Location set on the next line
                // instead of letting Windows place it.
                mainForm.StartPosition = FormStartPosition.Manual;
                // Puts the form's top-left corner at the screen's desktop origin. The form is
                // borderless and sized to the resolution, so it covers that screen.
                mainForm.Location = GetHardwareScreenLocation(HardwareMonitor);
                SetComponentPos(resolution.Width, resolution.Height);
                if(visible)
                    mainForm.Show();
                mainForm.Controls["mainVideoPanel"].BackColor = Settings.instance.videoPanelBackColor;
                // Lets queued window messages run so the shown form can paint its new layout
                // before the view list is attached to the video panel.
                Application.DoEvents();
                // With the form now set, this call parents the list to mainVideoPanel, shows it
                // and raises the view-list change that leads to CheckCamerasOnViewList.
                LoadViewList(CurrentViewList);
            }
        }

        /// <summary>
        /// Picks one of three layouts by aspect ratio: [1.25, 1.6) uses the 5:4 layout, [1.6,
        /// 1.777) uses 16:10, and a ratio above 1.777 after rounding to four places uses 16:9. The
        /// form named MainForm gets the MF variant and every other form the SF variant. A ratio
        /// below 1.25 matches none of the branches, and the form keeps its current layout.
        /// </summary>
        private void SetComponentPos(int width, int height)
        {
            if (((float)width / (float)height) >= 1.25 && ((float)width / (float)height) < 1.6)
            {
                if (mainForm.Name == "MainForm")
                    this.SetComponentsPosMF5x4(width, height);
                else
                    this.SetComponentsPosSF5x4(width, height);
            }
            //AspectRatio=16:10
            else if (((float)width / (float)height) >= 1.6 && ((float)width / (float)height) < 1.777)
            {
                if (mainForm.Name == "MainForm")
                    this.SetComponentsPosMF16x10(width, height);
                else
                    this.SetComponentsPosSF16x10(width, height);
            }
            //AspectRatio=16:9
            else if (Math.Round(((float)width / (float)height), 4) > 1.777)
            {
                if (mainForm.Name == "MainForm")
                    this.SetComponentsPosMF16x9(width, height);
                else
                    this.SetComponentsPosSF16x9(width, height);
            }
        }

        /// <summary>
        /// Splits the form into a video panel at the top-left, a bottom panel under it and a right
        /// panel beside it. Example for 1280x1024: the video panel is 1126x932, the bottom panel is
        /// 92 pixels high and the right panel 154 pixels wide.
        /// </summary>
        private void SetComponentsPosMF5x4(int width, int height)
        {//5:4, video panel 16:10
            int margin = 5;
            mainForm.FormBorderStyle = FormBorderStyle.None;
            mainForm.Size = new Size(width, height);

            Control VideoPanel = mainForm.Controls["mainVideoPanel"];
            Control BottomControlPanel = mainForm.Controls["ToolPanelBottom"];
            Control RightControlPanel = mainForm.Controls["ToolPanelRight"];

            Size VideoPanelSize = new Size();
            VideoPanelSize.Width = (int)Math.Round(mainForm.Size.Width * 0.88, 0);
            VideoPanelSize.Height = (int)Math.Round(mainForm.Size.Height * 0.91, 0);
            VideoPanel.Size = VideoPanelSize;
            VideoPanel.Location = new Point(0, 0);
            // The bottom and right panels take whatever the video panel leaves, so the three
            // always fill the form exactly.
            BottomControlPanel.Height = mainForm.Size.Height - VideoPanelSize.Height;
            RightControlPanel.Width = mainForm.Size.Width - VideoPanelSize.Width;
            RightControlPanel.Height = mainForm.Size.Height;
            BottomControlPanel.Width = mainForm.Size.Width;

            BottomControlPanel.Select();
            Control btExit = BottomControlPanel.Controls["btExit"];
            Control btMin = BottomControlPanel.Controls["btMin"];

            // Exit button side is (H*1.33 - 2*margin)*0.6. For H = 92 that is (122.36 - 10)*0.6 =
            // 67.4, rounded to 67, placed at (1208, 20) in the bottom-right corner with a 5-pixel
            // margin.
            btExit.Height = (int)(Math.Round((((float)BottomControlPanel.Height * 1.33) - (2 * margin)) * 0.6, 0));
            btExit.Width = btExit.Height;

            btExit.Location = new Point(BottomControlPanel.Width - btExit.Width - margin, BottomControlPanel.Height - btExit.Height - margin);
            btExit.TabStop = false;

            // Minimise button width is 0.3 of the same base. For H = 92: 33.7 rounds to 34, the
            // height is 25.5, which rounds to 26, and the button sits left of Exit with its top at
            // 20 - 26 + 10 = 4.
            btMin.Width = (int)(Math.Round((((float)BottomControlPanel.Height * 1.33) - (2 * margin)) * 0.3, 0));
            btMin.Height = (int)Math.Round(btMin.Width * 0.75);
            btMin.Location = new Point(btExit.Location.X - btMin.Width - margin, btExit.Location.Y - btMin.Height + 2 * margin);

            #region btViewDoubleClick

            Control btVT1x1Wide = BottomControlPanel.Controls["VT1x1Wide"];
            Control btVT4in1_3x2Wide = BottomControlPanel.Controls["VT4in1_3x2Wide"];
            Control btVT3x2Wide = BottomControlPanel.Controls["VT3x2Wide"];
            Control btVT16in1_6x4Wide = BottomControlPanel.Controls["VT16in1_6x4Wide"];
            Control btVT6x4Wide = BottomControlPanel.Controls["VT6x4Wide"];
            Control btVT4x3Wide = BottomControlPanel.Controls["VT4x3Wide"];
            Control btVT2c_6x4Wide = BottomControlPanel.Controls["VT2c_6x4Wide"];
            Control btVT2x9in1_6x4Wide = BottomControlPanel.Controls["VT2x9in1_6x4Wide"];
            Control btVT4in1c_6x4Wide = BottomControlPanel.Controls["VT4in1c_6x4Wide"];
            Control btVT7x5Wide = BottomControlPanel.Controls["VT7x5Wide"];
            Control btVT1x1 = BottomControlPanel.Controls["VT1x1"];
            Control btVT2x2 = BottomControlPanel.Controls["VT2x2"];
            Control btVT4in1_3x3 = BottomControlPanel.Controls["VT4in1_3x3"];
            Control btVT3x3 = BottomControlPanel.Controls["VT3x3"];
            Control btVT4in1_4x4 = BottomControlPanel.Controls["VT4in1_4x4c"];
            Control btVT9in1_5x5 = BottomControlPanel.Controls["VT9in1_5x5c"];
            Control btVT2x4_4x4 = BottomControlPanel.Controls["VT2x4in1_4x4"];
            Control btVT4x4 = BottomControlPanel.Controls["VT4x4"];
            Control btVT5x5 = BottomControlPanel.Controls["VT5x5"];
            Control btVT6x6 = BottomControlPanel.Controls["VT6x6"];
            Control btUserView = BottomControlPanel.Controls["btUserView"];
            Control btFullScreen = BottomControlPanel.Controls["FullScreen"];

            #region allBtViewDontVisible
            // Hides the wide template buttons because this 5:4 layout offers the standard set. The
            // standard buttons keep their designer visibility, and the wide buttons still receive
            // positions below.
            btVT1x1Wide.Visible = false;
            btVT4in1_3x2Wide.Visible = false;
            btVT3x2Wide.Visible = false;
            btVT16in1_6x4Wide.Visible = false;
            btVT4x3Wide.Visible = false;
            btVT6x4Wide.Visible = false;
            btVT2c_6x4Wide.Visible = false;
            btVT2x9in1_6x4Wide.Visible = false;
            btVT4in1c_6x4Wide.Visible = false;
            btVT7x5Wide.Visible = false;

            #endregion

            // Each template button is a square of ((H - 3*margin)/2)*varScale. For H = 92:
            // 77/2*0.9 = 34.65, rounded to 35. BottomPanelMargin = 2*35 + 5 = 75, so the top row
            // starts at (92-75)/2 = 8 and the second row at 8 + 35 + 5 = 48.
            float varScale = 0.9f;
            int btViewMarginLevel = 0;
            #region SetButtonSize x2

            // btView Setup (two button on one level)
            btUserView.Height = (int)Math.Round((((((float)BottomControlPanel.Height - (3 * margin)) / (float)2) * varScale)), 0);
            btUserView.Width = btUserView.Height; //minimal one
            int BottomPanelMargin = (btUserView.Height * 2) + margin;
            // X = margin + level*(margin + size). With size 35, level 0 is x = 5, level 1 is 45,
            // level 2 is 85, and so on.
            btUserView.Location = new Point(margin + (margin * btViewMarginLevel) + (btUserView.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2);
            btViewMarginLevel++;

            // btView Setup (two button on one level)
            btVT1x1.Height = (int)Math.Round((((((float)BottomControlPanel.Height - (3 * margin)) / (float)2) * varScale)), 0);
            btVT1x1.Width = btVT1x1.Height; //minimal one
            btVT1x1.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2);
            btViewMarginLevel++;

            // btView Setup (two button on one level)
            btVT2x2.Height = (int)Math.Round((((((float)BottomControlPanel.Height - (3 * margin)) / (float)2) * varScale)), 0);
            // Widths are taken from btVT1x1.Height. That value equals every button's computed
            // height, so all template buttons stay square and the same size.
            btVT2x2.Width = btVT1x1.Height;
            btVT2x2.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2);
            btViewMarginLevel++;

            // btView Setup (two button on one level)
            btVT4in1_3x3.Height = (int)Math.Round((((((float)BottomControlPanel.Height - (3 * margin)) / (float)2) * varScale)), 0);
            btVT4in1_3x3.Width = btVT1x1.Height;
            btVT4in1_3x3.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2);
            btViewMarginLevel++;

            // btView Setup (two button on one level)
            btVT3x3.Height = (int)Math.Round((((((float)BottomControlPanel.Height - (3 * margin)) / (float)2) * varScale)), 0);
            btVT3x3.Width = btVT1x1.Height;
            btVT3x3.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2);
            btViewMarginLevel++;

            // btView Setup (two button on one level)

            btVT4in1_4x4.Height = (int)Math.Round((((((float)BottomControlPanel.Height - (3 * margin)) / (float)2) * varScale)), 0);
            btVT4in1_4x4.Width = btVT1x1.Height;
            btVT4in1_4x4.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2);
            // VT4in1_4x4c is the sixth and last button of the top row (level 5). The level
            // restarts at 0 so that the second row begins under btUserView.
            btViewMarginLevel = 0;

            // btView Setup (two button on one level)
            btVT9in1_5x5.Height = (int)Math.Round((((((float)BottomControlPanel.Height - (3 * margin)) / (float)2) * varScale)), 0);
            btVT9in1_5x5.Width = btVT1x1.Height;
            // Second-row Y adds one button height plus a margin to the top-row Y.
            btVT9in1_5x5.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2 + btVT9in1_5x5.Height + margin);
            btViewMarginLevel++;

            // btView Setup (two button on one level)
            btVT2x4_4x4.Height = (int)Math.Round((((((float)BottomControlPanel.Height - (3 * margin)) / (float)2) * varScale)), 0);
            btVT2x4_4x4.Width = btVT1x1.Height;
            btVT2x4_4x4.Location = new Point(
                           margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                           (BottomControlPanel.Height - BottomPanelMargin) / 2 + btVT2x4_4x4.Height + margin);
            btViewMarginLevel++;
            // btView Setup (two button on one level)
            btVT4x4.Height = (int)Math.Round((((((float)BottomControlPanel.Height - (3 * margin)) / (float)2) * varScale)), 0);
            btVT4x4.Width = btVT1x1.Height;
            btVT4x4.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2 + btVT4x4.Height + margin);
            btViewMarginLevel++;
            // btView Setup (two button on one level)
            btVT5x5.Height = (int)Math.Round((((((float)BottomControlPanel.Height - (3 * margin)) / (float)2) * varScale)), 0);
            btVT5x5.Width = btVT1x1.Height;
            btVT5x5.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2 + btVT5x5.Height + margin);
            btViewMarginLevel++;
            // btView Setup (two button on one level)
            btVT6x6.Height = (int)Math.Round((((((float)BottomControlPanel.Height - (3 * margin)) / (float)2) * varScale)), 0);
            btVT6x6.Width = btVT1x1.Height;
            btVT6x6.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2 + btVT6x6.Height + margin);
            btViewMarginLevel++;
            //set visible button 
            btVT1x1Wide.Size = btVT1x1.Size;
            btVT1x1Wide.Location = btVT1x1.Location;

            btVT3x2Wide.Size = btVT4in1_3x3.Size;
            btVT3x2Wide.Location = btVT4in1_3x3.Location;

            btVT4in1_3x2Wide.Size = btVT2x2.Size;
            btVT4in1_3x2Wide.Location = btVT2x2.Location;

            btVT2x9in1_6x4Wide.Size = btVT3x3.Size;
            btVT2x9in1_6x4Wide.Location = btVT3x3.Location;

            btVT16in1_6x4Wide.Size = btVT4in1_4x4.Size;
            btVT16in1_6x4Wide.Location = btVT4in1_4x4.Location;

            btVT4x3Wide.Size = btVT9in1_5x5.Size;
            btVT4x3Wide.Location = btVT9in1_5x5.Location;

            btVT2c_6x4Wide.Size = btVT4x4.Size;
            btVT2c_6x4Wide.Location = btVT4x4.Location;

            btVT4in1c_6x4Wide.Size = btVT5x5.Size;
            btVT4in1c_6x4Wide.Location = btVT5x5.Location;

            btVT6x4Wide.Size = btVT6x6.Size;
            btVT6x4Wide.Location = btVT6x6.Location;

            // The level is still 5 here, so VT7x5Wide takes the sixth slot of the second row, the
            // same slot FullScreen gets next. VT7x5Wide is hidden in this layout, so only
            // FullScreen shows there.
            btVT7x5Wide.Height = (int)Math.Round((((((float)BottomControlPanel.Height - (3 * margin)) / (float)2) * varScale)), 0);
            btVT7x5Wide.Width = btVT1x1.Height;
            btVT7x5Wide.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2 + btVT7x5Wide.Height + margin);


            btFullScreen.Height = (int)Math.Round((((((float)BottomControlPanel.Height - (3 * margin)) / (float)2) * varScale)), 0);
            btFullScreen.Width = btVT1x1.Height;
            btFullScreen.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2 + btFullScreen.Height + margin);
            // After FullScreen the level is 6, which the audio and talk buttons use as their
            // column.
            btViewMarginLevel++;

            #endregion

            #region PTZcam and btTalk

            Control btAudio = BottomControlPanel.Controls["btAudio"];
            Control btTalk = BottomControlPanel.Controls["btTalk"];

            // Audio and talk buttons share the template button size. Both sit one extra margin to
            // the right of column 6: for size 35, x = 10 + 6*40 = 250, with audio in the top row
            // and talk in the bottom row.
            btTalk.Width = btAudio.Width = (int)Math.Round((((((float)BottomControlPanel.Height - (3 * margin)) / (float)2) * varScale)), 0);
            btTalk.Height = btAudio.Height = btAudio.Width; //minimal one
            btTalk.Location = new Point(margin * 2 + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2 + btAudio.Width + margin);
            btAudio.Location = new Point(margin * 2 + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2);
            #endregion PTZcam
            #endregion btViewDoubleClick


            #region Right Control Panel
            Control btOptions = BottomControlPanel.Controls["btOptions"];
            Control btEvents = BottomControlPanel.Controls["btEvents"];
            Control btLog = BottomControlPanel.Controls["btLog"];
            Control btPlayerStart = BottomControlPanel.Controls["btPlayerStart"];
            Control btSecure = BottomControlPanel.Controls["btSecure"];
            //SetIButton size
            btOptions.Width = (int)(Math.Round((((float)BottomControlPanel.Height * 1.333) - (2 * margin)) * 0.612, 0));
            btOptions.Height = (int)Math.Round(btOptions.Width * 0.75);
            //SetIButton location
            btOptions.Location = new Point(VideoPanel.Width - btOptions.Width - (int)(btOptions.Width * 0.5), (int)Math.Round((float)(BottomControlPanel.Height - btOptions.Height) / 2, 0));

            //SetIButton size
            btEvents.Width = (int)(Math.Round((((float)BottomControlPanel.Height * 1.333) - (2 * margin)) * 0.612, 0));
            btEvents.Height = (int)Math.Round(btOptions.Width * 0.75);
            //SetIButton location
            btEvents.Location = new Point(VideoPanel.Width - margin - 2 * btOptions.Width - (int)(btOptions.Width * 0.5), (int)Math.Round((float)(BottomControlPanel.Height - btOptions.Height) / 2, 0));

            //SetIButton size
            btPlayerStart.Width = (int)(Math.Round((((float)BottomControlPanel.Height * 1.333) - (2 * margin)) * 0.612, 0));
            btPlayerStart.Height = (int)Math.Round(btOptions.Width * 0.75);
            //SetIButton location
            btPlayerStart.Location = new Point(VideoPanel.Width - 2 * margin - 3 * btOptions.Width - (int)(btOptions.Width * 0.5), (int)Math.Round((float)(BottomControlPanel.Height - btOptions.Height) / 2, 0));

            //SetIButton size
            btLog.Width = (int)(Math.Round((((float)BottomControlPanel.Height * 1.333) - (2 * margin)) * 0.612, 0));
            btLog.Height = (int)Math.Round(btOptions.Width * 0.75);
            //SetIButton location
            btLog.Location = new Point(VideoPanel.Width - 3 * margin - 4 * btOptions.Width - (int)(btOptions.Width * 0.5), (int)Math.Round((float)(BottomControlPanel.Height - btOptions.Height) / 2, 0));
            //SetIButton size
            
            btSecure.Width = (int)(Math.Round((((float)BottomControlPanel.Height * 1.333) - (2 * margin)) * 0.612, 0));
            btSecure.Height = (int)Math.Round(btOptions.Width * 0.75);
            //SetIButton location
            btSecure.Location = new Point(VideoPanel.Width - 4 * margin - 5 * btOptions.Width - (int)(btOptions.Width * 0.5), (int)Math.Round((float)(BottomControlPanel.Height - btOptions.Height) / 2, 0));
            #endregion

            // Runs last because it positions the intercom group from btAudio and btLog, which the
            // steps above have just placed.
            SetPostIntercomButtons(margin);
        }

        // The second monitor's form (SecondMainForm) has only the template buttons, btUserView,
        // FullScreen, btMin and btExit on its bottom panel; the panels share the form as on the main form.
        private void SetComponentsPosSF5x4(int width, int height)
        {
            // Uses the MF5x4 proportions: a video panel of 88% by 91%, button scale 0.9, and the
            // standard template set.
            SetComponentsPosSF(width, height, 0.88, 0.91, 0.9f, false);
        }

        private void SetComponentsPosSF16x10(int width, int height)
        {
            // Same panel fractions and 0.7 button scale as SetComponentsPosMF16x10, with the wide
            // template set.
            SetComponentsPosSF(width, height, 0.9, 0.87, 0.7f, true);
        }

        private void SetComponentsPosSF16x9(int width, int height)
        {
            // Same panel fractions and 0.9 button scale as SetComponentsPosMF16x9, with the wide
            // template set.
            SetComponentsPosSF(width, height, 0.9, 0.88, 0.9f, true);
        }

        /// <summary>
        /// Two rows of square buttons: btUserView and the first five templates, then the other five
        /// templates and FullScreen. The n-th wide template takes the slot of the n-th standard one;
        /// only the set that fits the screen is shown.
        /// </summary>
        private void SetComponentsPosSF(int width, int height, double videoWidth, double videoHeight, float varScale, bool wide)
        {
            int margin = 5;
            mainForm.FormBorderStyle = FormBorderStyle.None;
            mainForm.Size = new Size(width, height);

            Control VideoPanel = mainForm.Controls["mainVideoPanel"];
            Control BottomControlPanel = mainForm.Controls["ToolPanelBottom"];
            Control RightControlPanel = mainForm.Controls["ToolPanelRight"];

            // videoWidth and videoHeight are fractions of the form size. The bottom and right
            // panels get the remainder, so for 1920x1080 at 0.9/0.88 the video panel is 1728x950
            // and the bottom panel is 130 pixels high.
            VideoPanel.Size = new Size((int)Math.Round(width * videoWidth, 0), (int)Math.Round(height * videoHeight, 0));
            VideoPanel.Location = new Point(0, 0);
            BottomControlPanel.Height = height - VideoPanel.Height;
            BottomControlPanel.Width = width;
            RightControlPanel.Width = width - VideoPanel.Width;
            RightControlPanel.Height = height;

            Control btExit = BottomControlPanel.Controls["btExit"];
            Control btMin = BottomControlPanel.Controls["btMin"];
            // The exit and minimise formulas match the MF 5:4 and 16:9 layouts, which pin Exit to
            // the bottom-right corner and put Minimise above and to the left of it.
            btExit.Height = (int)(Math.Round((((float)BottomControlPanel.Height * 1.33) - (2 * margin)) * 0.6, 0));
            btExit.Width = btExit.Height;
            btExit.Location = new Point(BottomControlPanel.Width - btExit.Width - margin, BottomControlPanel.Height - btExit.Height - margin);
            btExit.TabStop = false;
            btMin.Width = (int)(Math.Round((((float)BottomControlPanel.Height * 1.33) - (2 * margin)) * 0.3, 0));
            btMin.Height = (int)Math.Round(btMin.Width * 0.75);
            btMin.Location = new Point(btExit.Location.X - btMin.Width - margin, btExit.Location.Y - btMin.Height + 2 * margin);

            // The two arrays are parallel: the n-th wide name replaces the n-th standard name in
            // the same slot.
            string[] standard = { "VT1x1", "VT2x2", "VT4in1_3x3", "VT3x3", "VT4in1_4x4c", "VT9in1_5x5c", "VT2x4in1_4x4", "VT4x4", "VT5x5", "VT6x6" };
            string[] wideSet = { "VT1x1Wide", "VT4in1_3x2Wide", "VT3x2Wide", "VT2x9in1_6x4Wide", "VT16in1_6x4Wide", "VT4x3Wide", "VT2c_6x4Wide", "VT4in1c_6x4Wide", "VT6x4Wide", "VT7x5Wide" };
            // The slot list always has twelve names, btUserView, ten templates and FullScreen,
            // which fill two rows of six.
            List<string> slots = new List<string> { "btUserView" };
            slots.AddRange(wide ? wideSet : standard);
            slots.Add("FullScreen");

            // For H = 130 and varScale 0.9: (115/2)*0.9 = 51.75, rounded to 52. The top is (130 -
            // 104 - 5)/2 = 10, and the second row starts at 10 + 52 + 5 = 67.
            int size = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * varScale), 0);
            int top = (BottomControlPanel.Height - (size * 2) - margin) / 2;
            for (int i = 0; i < slots.Count; i++)
            {
                Control button = BottomControlPanel.Controls[slots[i]];
                // The column restarts at 0 for the seventh name, so slot i = 6 lands at x = 5
                // directly under btUserView.
                int level = i % 6;
                button.Size = new Size(size, size);
                button.Location = new Point(margin + (margin * level) + (size * level), top + (i < 6 ? 0 : size + margin));
                // Every slotted button, btUserView and FullScreen included, is made visible here.
                // The following loop then hides the template set not in use.
                button.Visible = true;
            }
            foreach (string name in wide ? standard : wideSet)
                BottomControlPanel.Controls[name].Visible = false;
        }

        /// <summary>
        /// Sizes every control in intercomButtonsTLP like the option buttons and places the group
        /// half a button to the right of btAudio, vertically centred on btLog. Callers must have
        /// positioned btAudio and btLog first.
        /// </summary>
        private void SetPostIntercomButtons(int margin)
        {
            var BottomControlPanel = mainForm.Controls["ToolPanelBottom"];
            var intercomButtonsTLP = BottomControlPanel.Controls["intercomButtonsTLP"];
            Size ButtonSize = new Size();
            // Same formula as btOptions, so for H = 92 each intercom button is 69x52.
            ButtonSize.Width = (int)(Math.Round((((float)BottomControlPanel.Height * 1.333) - (2 * margin)) * 0.612, 0));
            ButtonSize.Height = (int)Math.Round(ButtonSize.Width * 0.75);
            foreach (var item in intercomButtonsTLP.Controls)
            {
                (item as Control).Size = ButtonSize;
            }
            var btLog = BottomControlPanel.Controls["btLog"];
            var btAudio = BottomControlPanel.Controls["btAudio"];
            // Example: with btAudio.Right = 285 and a width of 69, the group starts at x = 285 +
            // 34 = 319. Its Y centres a 52-pixel button on btLog's middle.
            intercomButtonsTLP.Location = new Point(btAudio.Right + (ButtonSize.Width / 2), btLog.Location.Y + (btLog.Height / 2) - (ButtonSize.Height / 2));
        }

        /// <summary>
        /// Same structure as the 5:4 layout with a 90% by 88% video panel, but the wide templates
        /// are shown and the standard ones hidden. For 1920x1080: video 1728x950, bottom panel 130
        /// high, right panel 192 wide.
        /// </summary>
        private void SetComponentsPosMF16x9(int width, int height)
        {//16:9, video panel16:9
            int margin = 5;
            mainForm.FormBorderStyle = FormBorderStyle.None;
            mainForm.Size = new Size(width, height);

            Control VideoPanel = mainForm.Controls["mainVideoPanel"];
            Control BottomControlPanel = mainForm.Controls["ToolPanelBottom"];
            Control RightControlPanel = mainForm.Controls["ToolPanelRight"];

        
            Size VideoPanelSize = new Size();
            VideoPanelSize.Width = (int)Math.Round(mainForm.Size.Width * 0.9, 0);
            VideoPanelSize.Height = (int)Math.Round(mainForm.Size.Height * 0.88, 0);
            VideoPanel.Size = VideoPanelSize;
            VideoPanel.Location = new Point(0, 0);
            BottomControlPanel.Height = mainForm.Size.Height - VideoPanelSize.Height;
            RightControlPanel.Width = mainForm.Size.Width - VideoPanelSize.Width;
            RightControlPanel.Height = mainForm.Size.Height;
            BottomControlPanel.Width = mainForm.Size.Width;

            BottomControlPanel.Select();
            Control btExit = BottomControlPanel.Controls["btExit"];
            Control btMin = BottomControlPanel.Controls["btMin"];

            // For H = 130: (172.9 - 10)*0.6 = 97.7, so Exit is 98 pixels square, and Minimise is
            // 162.9*0.3 = 48.9, rounded to 49 by 37.
            btExit.Height = (int)(Math.Round((((float)BottomControlPanel.Height * 1.33) - (2 * margin)) * 0.6, 0));
            btExit.Width = btExit.Height;

            btExit.Location = new Point(BottomControlPanel.Width - btExit.Width - margin, BottomControlPanel.Height - btExit.Height - margin);
            btExit.TabStop = false;


            btMin.Width = (int)(Math.Round((((float)BottomControlPanel.Height * 1.33) - (2 * margin)) * 0.3, 0));
            btMin.Height = (int)Math.Round(btMin.Width * 0.75);
            btMin.Location = new Point(btExit.Location.X - btMin.Width - margin, btExit.Location.Y - btMin.Height + 2 * margin);


            #region btViewDoubleClick

            Control btVT1x1Wide = BottomControlPanel.Controls["VT1x1Wide"];
            Control btVT4in1_3x2Wide = BottomControlPanel.Controls["VT4in1_3x2Wide"];
            Control btVT3x2Wide = BottomControlPanel.Controls["VT3x2Wide"];
            Control btVT16in1_6x4Wide = BottomControlPanel.Controls["VT16in1_6x4Wide"];
            Control btVT6x4Wide = BottomControlPanel.Controls["VT6x4Wide"];
            Control btVT4x3Wide = BottomControlPanel.Controls["VT4x3Wide"];
            Control btVT2c_6x4Wide = BottomControlPanel.Controls["VT2c_6x4Wide"];
            Control btVT2x9in1_6x4Wide = BottomControlPanel.Controls["VT2x9in1_6x4Wide"];
            Control btVT4in1c_6x4Wide = BottomControlPanel.Controls["VT4in1c_6x4Wide"];
            Control btVT7x5Wide = BottomControlPanel.Controls["VT7x5Wide"];

            #region allBtViewDontVisible
            //there are still wide templates
            btVT1x1Wide.Visible = true;
            btVT4in1_3x2Wide.Visible = true;
            btVT3x2Wide.Visible = true;
            btVT16in1_6x4Wide.Visible = true;
            btVT4x3Wide.Visible = true;
            btVT6x4Wide.Visible = true;
            btVT2c_6x4Wide.Visible = true;
            btVT2x9in1_6x4Wide.Visible = true;
            btVT4in1c_6x4Wide.Visible = true;
            btVT7x5Wide.Visible = true;


            // The standard buttons are still sized and placed below, because the wide buttons copy
            // their positions.
            Control btVT1x1 = BottomControlPanel.Controls["VT1x1"];
            Control btVT2x2 = BottomControlPanel.Controls["VT2x2"];
            Control btVT4in1_3x3 = BottomControlPanel.Controls["VT4in1_3x3"];
            Control btVT3x3 = BottomControlPanel.Controls["VT3x3"];
            Control btVT4in1_4x4 = BottomControlPanel.Controls["VT4in1_4x4c"];
            Control btVT9in1_5x5 = BottomControlPanel.Controls["VT9in1_5x5c"];
            Control btVT2x4_4x4 = BottomControlPanel.Controls["VT2x4in1_4x4"];
            Control btVT4x4 = BottomControlPanel.Controls["VT4x4"];
            Control btVT5x5 = BottomControlPanel.Controls["VT5x5"];
            Control btVT6x6 = BottomControlPanel.Controls["VT6x6"];


            Control btUserView = BottomControlPanel.Controls["btUserView"];
            Control btFullScreen = BottomControlPanel.Controls["FullScreen"];


            btVT1x1.Visible = false;
            btVT2x2.Visible = false;
            btVT4in1_3x3.Visible = false;
            btVT3x3.Visible = false;
            btVT4in1_4x4.Visible = false;
            btVT9in1_5x5.Visible = false;
            btVT2x4_4x4.Visible = false;
            btVT4x4.Visible = false;
            btVT5x5.Visible = false;
            btVT6x6.Visible = false;


            #endregion

            // For H = 130: (115/2)*0.9 = 51.75, rounded to 52, so BottonPanelMargin = 109, the top
            // row starts at y = 10 and the second row at y = 67.
            float varScale = 0.9f;
            int btViewMarginLevel = 0;
            #region SetButtonSize x2

            // btView Setup (two button on one level)
            btUserView.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btUserView.Width = btUserView.Height; //minimal one
            int BottonPanelMargin = (btUserView.Height * 2) + margin;
            btUserView.Location = new Point(margin + (margin * btViewMarginLevel) + (btUserView.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottonPanelMargin) / 2);
            btViewMarginLevel++;


            // btView Setup (two button on one level)
            btVT1x1.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btVT1x1.Width = btVT1x1.Height;
            btVT1x1.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottonPanelMargin) / 2);
            btViewMarginLevel++;

            // btView Setup (two button on one level)
            btVT2x2.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btVT2x2.Width = btVT1x1.Height;
            btVT2x2.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottonPanelMargin) / 2);
            btViewMarginLevel++;

            // btView Setup (two button on one level)
            btVT4in1_3x3.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btVT4in1_3x3.Width = btVT1x1.Height;
            btVT4in1_3x3.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottonPanelMargin) / 2);
            btViewMarginLevel++;

            // btView Setup (two button on one level)
            btVT3x3.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btVT3x3.Width = btVT1x1.Height;
            btVT3x3.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottonPanelMargin) / 2);
            btViewMarginLevel++;

            // btView Setup (two button on one level)
            btVT4in1_4x4.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btVT4in1_4x4.Width = btVT1x1.Height;
            btVT4in1_4x4.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                 (BottomControlPanel.Height - BottonPanelMargin) / 2);
            // The top row ends with VT4in1_4x4c at level 5; the second row starts again at level
            // 0.
            btViewMarginLevel = 0;

            // btView Setup (two button on one level)
            btVT9in1_5x5.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btVT9in1_5x5.Width = btVT1x1.Height;
            btVT9in1_5x5.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                 (BottomControlPanel.Height - BottonPanelMargin) / 2 + btVT9in1_5x5.Height + margin);
            btViewMarginLevel++;

            // btView Setup (two button on one level)
            btVT2x4_4x4.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btVT2x4_4x4.Width = btVT1x1.Height;
            btVT2x4_4x4.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottonPanelMargin) / 2 + btVT2x4_4x4.Height + margin);
            btViewMarginLevel++;
            // btView Setup (two button on one level)
            btVT4x4.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btVT4x4.Width = btVT1x1.Height;
            btVT4x4.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottonPanelMargin) / 2 + btVT4x4.Height + margin);
            btViewMarginLevel++;


            // btView Setup (two button on one level)
            btVT5x5.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btVT5x5.Width = btVT1x1.Height;
            btVT5x5.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottonPanelMargin) / 2 + btVT5x5.Height + margin);
            btViewMarginLevel++;

            // btView Setup (two button on one level)
            btVT6x6.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btVT6x6.Width = btVT1x1.Height;
            btVT6x6.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottonPanelMargin) / 2 + btVT6x6.Height + margin);
            btViewMarginLevel++;



            //set visible button 
            btVT1x1Wide.Size = btVT1x1.Size;
            btVT1x1Wide.Location = btVT1x1.Location;

            btVT3x2Wide.Size = btVT4in1_3x3.Size;
            btVT3x2Wide.Location = btVT4in1_3x3.Location;

            btVT4in1_3x2Wide.Size = btVT2x2.Size;
            btVT4in1_3x2Wide.Location = btVT2x2.Location;

            btVT2x9in1_6x4Wide.Size = btVT3x3.Size;
            btVT2x9in1_6x4Wide.Location = btVT3x3.Location;

            btVT16in1_6x4Wide.Size = btVT4in1_4x4.Size;
            btVT16in1_6x4Wide.Location = btVT4in1_4x4.Location;

            btVT4x3Wide.Size = btVT9in1_5x5.Size;
            btVT4x3Wide.Location = btVT9in1_5x5.Location;

            // Unlike the 5:4 layout, this mapping shifts the later wide buttons one slot left:
            // VT2c_6x4Wide takes the VT2x4in1_4x4 slot, VT4in1c takes VT4x4, and VT6x4Wide takes
            // VT5x5.
            btVT2c_6x4Wide.Size = btVT2x4_4x4.Size;
            btVT2c_6x4Wide.Location = btVT2x4_4x4.Location;

            btVT4in1c_6x4Wide.Size = btVT4x4.Size;
            btVT4in1c_6x4Wide.Location = btVT4x4.Location;

            btVT6x4Wide.Size = btVT5x5.Size;
            btVT6x4Wide.Location = btVT5x5.Location;

            // After VT6x6 the level is 5. Stepping back to 4 puts VT7x5Wide in VT6x6's slot, which
            // leaves level 5 free for FullScreen and level 6 for the audio column.
            btViewMarginLevel--;

            btVT7x5Wide.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btVT7x5Wide.Width = btVT1x1.Height;
            btVT7x5Wide.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottonPanelMargin) / 2 + btVT7x5Wide.Height + margin);
            btViewMarginLevel++;


            btFullScreen.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btFullScreen.Width = btVT1x1.Height;
            btFullScreen.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottonPanelMargin) / 2 + btFullScreen.Height + margin);
            btViewMarginLevel++;

            #endregion


            #region PTZcam and btTalk


            Control btAudio = BottomControlPanel.Controls["btAudio"];
            Control btTalk = BottomControlPanel.Controls["btTalk"];

            btTalk.Width = btAudio.Width = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btTalk.Height = btAudio.Height = btAudio.Width; //minimal one
            btTalk.Location = new Point(margin * 2 + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottonPanelMargin) / 2 + btAudio.Width + margin);
            btAudio.Location = new Point(margin * 2 + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottonPanelMargin) / 2);


            #endregion PTZcam

            #endregion btViewDoubleClick


            #region Right Control Panel
            Control btOptions = BottomControlPanel.Controls["btOptions"];
            Control btEvents = BottomControlPanel.Controls["btEvents"];
            Control btLog = BottomControlPanel.Controls["btLog"];
            Control btPlayerStart = BottomControlPanel.Controls["btPlayerStart"];
            Control btSecure = BottomControlPanel.Controls["btSecure"];

            //SetIButton size
            btOptions.Width = (int)(Math.Round((((float)BottomControlPanel.Height * 1.333) - (2 * margin)) * 0.612, 0));
            btOptions.Height = (int)Math.Round(btOptions.Width * 0.75);

            //SetIButton location
            btOptions.Location = new Point(VideoPanel.Width - btOptions.Width - (int)(btOptions.Width * 0.5), (int)Math.Round((float)(BottomControlPanel.Height - btOptions.Height) / 2, 0));

            //SetIButton size
            btEvents.Width = (int)(Math.Round((((float)BottomControlPanel.Height * 1.333) - (2 * margin)) * 0.612, 0));
            btEvents.Height = (int)Math.Round(btOptions.Width * 0.75);

            //SetIButton location
            btEvents.Location = new Point(VideoPanel.Width - margin - 2 * btOptions.Width - (int)(btOptions.Width * 0.5), (int)Math.Round((float)(BottomControlPanel.Height - btOptions.Height) / 2, 0));

            //SetIButton size
            btPlayerStart.Width = (int)(Math.Round((((float)BottomControlPanel.Height * 1.333) - (2 * margin)) * 0.612, 0));
            btPlayerStart.Height = (int)Math.Round(btOptions.Width * 0.75);

            //SetIButton location
            btPlayerStart.Location = new Point(VideoPanel.Width - 2 * margin - 3 * btOptions.Width - (int)(btOptions.Width * 0.5), (int)Math.Round((float)(BottomControlPanel.Height - btOptions.Height) / 2, 0));

            //SetIButton size
            btLog.Width = (int)(Math.Round((((float)BottomControlPanel.Height * 1.333) - (2 * margin)) * 0.612, 0));
            btLog.Height = (int)Math.Round(btOptions.Width * 0.75);
            //SetIButton location
            btLog.Location = new Point(VideoPanel.Width - 3 * margin - 4 * btOptions.Width - (int)(btOptions.Width * 0.5), (int)Math.Round((float)(BottomControlPanel.Height - btOptions.Height) / 2, 0));
            //SetIButton size
            
            btSecure.Width = (int)(Math.Round((((float)BottomControlPanel.Height * 1.333) - (2 * margin)) * 0.612, 0));
            btSecure.Height = (int)Math.Round(btOptions.Width * 0.75);
            //SetIButton location
            btSecure.Location = new Point(VideoPanel.Width - 4 * margin - 5 * btOptions.Width - (int)(btOptions.Width * 0.5), (int)Math.Round((float)(BottomControlPanel.Height - btOptions.Height) / 2, 0));
            #endregion
            SetPostIntercomButtons(margin);
        }

        /// <summary>
        /// Same structure as the 16:9 layout with a 90% by 87% video panel and a smaller button
        /// scale of 0.7. It differs in stacking Minimise above-left of Exit, with the pair centred
        /// vertically. Example for 1920x1200: video 1728x1044, bottom panel 156 high.
        /// </summary>
        private void SetComponentsPosMF16x10(int width, int height)
        {//16:10, video panel 16:10
            int margin = 5;
            mainForm.FormBorderStyle = FormBorderStyle.None;
            mainForm.Size = new Size(width, height);

            Control VideoPanel = mainForm.Controls["mainVideoPanel"];
            Control BottomControlPanel = mainForm.Controls["ToolPanelBottom"];
            Control RightControlPanel = mainForm.Controls["ToolPanelRight"];

            Size VideoPanelSize = new Size();
            VideoPanelSize.Width = (int)Math.Round(mainForm.Size.Width * 0.9, 0);
            VideoPanelSize.Height = (int)Math.Round(mainForm.Size.Height * 0.87, 0);
            VideoPanel.Size = VideoPanelSize;
            VideoPanel.Location = new Point(0, 0);
            BottomControlPanel.Height = mainForm.Size.Height - VideoPanelSize.Height;
            RightControlPanel.Width = mainForm.Size.Width - VideoPanelSize.Width;
            RightControlPanel.Height = mainForm.Size.Height;
            BottomControlPanel.Width = mainForm.Size.Width;

            BottomControlPanel.Select();
            Control btExit = BottomControlPanel.Controls["btExit"];
            Control btMin = BottomControlPanel.Controls["btMin"];

            // Here Exit is 0.65 and Minimise 0.35 of (H - 2*margin). For H = 156: 146*0.65 = 94.9,
            // rounded to 95, and 146*0.35 = 51.1, rounded to 51 by 38.
            btExit.Height = (int)Math.Round(((float)BottomControlPanel.Height - (2 * margin))*0.65, 0);
            btExit.Width = btExit.Height;
            btExit.TabStop = false;

            btMin.Width = (int)Math.Round(((float)BottomControlPanel.Height - (2 * margin))*0.35, 0);
            btMin.Height = (int)Math.Round(btMin.Width * 0.75);


            int controlPanelHeight = btExit.Height + btMin.Height;

            // The pair is 95 + 38 = 133 tall, so it starts at (156-133)/2 = 11. Minimise sits at y
            // = 11 and Exit directly below at y = 49.
            btExit.Location = new Point(BottomControlPanel.Width - btExit.Width - margin, (BottomControlPanel.Height - controlPanelHeight)/2 + (btMin.Height));
            btMin.Location = new Point(btExit.Location.X - btMin.Width - margin, (BottomControlPanel.Height - controlPanelHeight) / 2 );

            #region btViewDoubleClick

            Control btVT1x1Wide = BottomControlPanel.Controls["VT1x1Wide"];
            Control btVT4in1_3x2Wide = BottomControlPanel.Controls["VT4in1_3x2Wide"];
            Control btVT3x2Wide = BottomControlPanel.Controls["VT3x2Wide"];
            Control btVT16in1_6x4Wide = BottomControlPanel.Controls["VT16in1_6x4Wide"];
            Control btVT6x4Wide = BottomControlPanel.Controls["VT6x4Wide"];
            Control btVT4x3Wide = BottomControlPanel.Controls["VT4x3Wide"];
            Control btVT2c_6x4Wide = BottomControlPanel.Controls["VT2c_6x4Wide"];
            Control btVT2x9in1_6x4Wide = BottomControlPanel.Controls["VT2x9in1_6x4Wide"];
            Control btVT4in1c_6x4Wide = BottomControlPanel.Controls["VT4in1c_6x4Wide"];
            Control btVT7x5Wide = BottomControlPanel.Controls["VT7x5Wide"];

            #region allBtViewDontVisible
            //there are still wide templates
            btVT1x1Wide.Visible = true;
            btVT4in1_3x2Wide.Visible = true;
            btVT3x2Wide.Visible = true;
            btVT16in1_6x4Wide.Visible = true;
            btVT6x4Wide.Visible = true;
            btVT4x3Wide.Visible = true;
            btVT2c_6x4Wide.Visible = true;
            btVT2x9in1_6x4Wide.Visible = true;
            btVT4in1c_6x4Wide.Visible = true;
            btVT7x5Wide.Visible = true;


            Control btVT1x1 = BottomControlPanel.Controls["VT1x1"];
            Control btVT2x2 = BottomControlPanel.Controls["VT2x2"];
            Control btVT4in1_3x3 = BottomControlPanel.Controls["VT4in1_3x3"];
            Control btVT3x3 = BottomControlPanel.Controls["VT3x3"];
            Control btVT4in1_4x4 = BottomControlPanel.Controls["VT4in1_4x4c"];
            Control btVT9in1_5x5 = BottomControlPanel.Controls["VT9in1_5x5c"];
            Control btVT2x4_4x4 = BottomControlPanel.Controls["VT2x4in1_4x4"];
            Control btVT4x4 = BottomControlPanel.Controls["VT4x4"];
            Control btVT5x5 = BottomControlPanel.Controls["VT5x5"];
            Control btVT6x6 = BottomControlPanel.Controls["VT6x6"];


            Control btUserView = BottomControlPanel.Controls["btUserView"];
            Control btFullScreen = BottomControlPanel.Controls["FullScreen"];


            btVT1x1.Visible = false;
            btVT2x2.Visible = false;
            btVT4in1_3x3.Visible = false;
            btVT3x3.Visible = false;
            btVT4in1_4x4.Visible = false;
            btVT9in1_5x5.Visible = false;
            btVT2x4_4x4.Visible = false;
            btVT4x4.Visible = false;
            btVT5x5.Visible = false;
            btVT6x6.Visible = false;


            #endregion

            // For H = 156: (141/2)*0.7 = 49.35, rounded to 49. BottomPanelMargin = 103, so the
            // rows start at y = 26 and y = 80.
            float varScale = 0.7f;
            int btViewMarginLevel = 0;
            #region SetButtonSize x2

            // btView Setup (two button on one level)
            btUserView.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btUserView.Width = btUserView.Height; //minimal one

            int BottomPanelMargin = (btUserView.Height * 2) + margin;

            btUserView.Location = new Point(margin + (margin * btViewMarginLevel) + (btUserView.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2 );
            btViewMarginLevel++;

            // btView Setup (two button on one level)
            btVT1x1.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btVT1x1.Width = btVT1x1.Height;
            btVT1x1.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2 );
            btViewMarginLevel++;

            // btView Setup (two button on one level)
            btVT2x2.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btVT2x2.Width = btVT1x1.Height;
            btVT2x2.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2 );
            btViewMarginLevel++;

            // btView Setup (two button on one level)
            btVT4in1_3x3.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btVT4in1_3x3.Width = btVT1x1.Height;
            btVT4in1_3x3.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2 );
            btViewMarginLevel++;

            // btView Setup (two button on one level)
            btVT3x3.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btVT3x3.Width = btVT1x1.Height;
            btVT3x3.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2 );
            btViewMarginLevel++;

            // btView Setup (two button on one level)
            btVT4in1_4x4.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btVT4in1_4x4.Width = btVT1x1.Height;
            btVT4in1_4x4.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                 (BottomControlPanel.Height - BottomPanelMargin) / 2 );
            btViewMarginLevel = 0;

            // btView Setup (two button on one level)
            btVT9in1_5x5.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btVT9in1_5x5.Width = btVT1x1.Height;
            // The level is not advanced after this button, so VT9in1_5x5c and VT2x4in1_4x4 both
            // sit at column 0 of the second row. Both are hidden in this layout, and the wide
            // buttons that copy the following slots fill columns 0 to 3.
            btVT9in1_5x5.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                 (BottomControlPanel.Height - BottomPanelMargin) / 2 + btVT9in1_5x5.Height + margin);

            // btView Setup (two button on one level)
            btVT2x4_4x4.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btVT2x4_4x4.Width = btVT1x1.Height;
            btVT2x4_4x4.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2 + btVT2x4_4x4.Height + margin);
            btViewMarginLevel++;
            // btView Setup (two button on one level)
            btVT4x4.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btVT4x4.Width = btVT1x1.Height;
            btVT4x4.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2 + btVT4x4.Height + margin);
            btViewMarginLevel++;


            // btView Setup (two button on one level)
            btVT5x5.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btVT5x5.Width = btVT1x1.Height;
            btVT5x5.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2  + btVT5x5.Height + margin);
            btViewMarginLevel++;

            // btView Setup (two button on one level)
            btVT6x6.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btVT6x6.Width = btVT1x1.Height;
            btVT6x6.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2 + btVT6x6.Height + margin);
            btViewMarginLevel++;



            //set visible button 
            btVT1x1Wide.Size = btVT1x1.Size;
            btVT1x1Wide.Location = btVT1x1.Location;

            btVT3x2Wide.Size = btVT4in1_3x3.Size;
            btVT3x2Wide.Location = btVT4in1_3x3.Location;

            btVT4in1_3x2Wide.Size = btVT2x2.Size;
            btVT4in1_3x2Wide.Location = btVT2x2.Location;

            btVT2x9in1_6x4Wide.Size = btVT3x3.Size;
            btVT2x9in1_6x4Wide.Location = btVT3x3.Location;

            btVT16in1_6x4Wide.Size = btVT4in1_4x4.Size;
            btVT16in1_6x4Wide.Location = btVT4in1_4x4.Location;

            // VT4x3Wide takes column 0 and the next three wide buttons take VT4x4, VT5x5 and VT6x6
            // at columns 1 to 3. VT7x5Wide then takes column 4 and FullScreen column 5.
            btVT4x3Wide.Size = btVT9in1_5x5.Size;
            btVT4x3Wide.Location = btVT9in1_5x5.Location;

            btVT2c_6x4Wide.Size = btVT4x4.Size;
            btVT2c_6x4Wide.Location = btVT4x4.Location;

            btVT4in1c_6x4Wide.Size = btVT5x5.Size;
            btVT4in1c_6x4Wide.Location = btVT5x5.Location;

            btVT6x4Wide.Size = btVT6x6.Size;
            btVT6x4Wide.Location = btVT6x6.Location;


            btVT7x5Wide.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btVT7x5Wide.Width = btVT1x1.Height;
            btVT7x5Wide.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2 + btVT7x5Wide.Height + margin);
            btViewMarginLevel++;


            btFullScreen.Height = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btFullScreen.Width = btVT1x1.Height;
            btFullScreen.Location = new Point(margin + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2 + btFullScreen.Height + margin);
            btViewMarginLevel++;

            #endregion


            #region PTZcam and btTalk


            Control btAudio = BottomControlPanel.Controls["btAudio"];
            Control btTalk = BottomControlPanel.Controls["btTalk"];

            btTalk.Width = btAudio.Width = (int)Math.Round((((float)(BottomControlPanel.Height - (3 * margin)) / 2) * (float)varScale), 0);
            btTalk.Height = btAudio.Height = btAudio.Width; //minimal one
            btTalk.Location = new Point(margin * 2 + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2 + btAudio.Width + margin);
            btAudio.Location = new Point(margin * 2 + (margin * btViewMarginLevel) + (btVT1x1.Width * btViewMarginLevel),
                (BottomControlPanel.Height - BottomPanelMargin) / 2 );


            #endregion PTZcam

            #endregion btViewDoubleClick


            #region Right Control Panel
            Control btOptions = BottomControlPanel.Controls["btOptions"];
            Control btEvents = BottomControlPanel.Controls["btEvents"];
            Control btLog = BottomControlPanel.Controls["btLog"];
            Control btPlayerStart = BottomControlPanel.Controls["btPlayerStart"];
            Control btSecure = BottomControlPanel.Controls["btSecure"];

            //SetIButton size
            btOptions.Width = (int)(Math.Round((((float)BottomControlPanel.Height * 1.333) - (2 * margin)) * 0.612, 0));
            btOptions.Height = (int)Math.Round(btOptions.Width * 0.75);

            //SetIButton location
            btOptions.Location = new Point(VideoPanel.Width - btOptions.Width - (int)(btOptions.Width * 0.5), (int)Math.Round((float)(BottomControlPanel.Height - btOptions.Height) / 2, 0));

            //SetIButton size
            btEvents.Width = (int)(Math.Round((((float)BottomControlPanel.Height * 1.333) - (2 * margin)) * 0.612, 0));
            btEvents.Height = (int)Math.Round(btOptions.Width * 0.75);
            //SetIButton location
            btEvents.Location = new Point(VideoPanel.Width - margin - 2 * btOptions.Width - (int)(btOptions.Width * 0.5), (int)Math.Round((float)(BottomControlPanel.Height - btOptions.Height) / 2, 0));

            //SetIButton size
            btPlayerStart.Width = (int)(Math.Round((((float)BottomControlPanel.Height * 1.333) - (2 * margin)) * 0.612, 0));
            btPlayerStart.Height = (int)Math.Round(btOptions.Width * 0.75);
            //SetIButton location
            btPlayerStart.Location = new Point(VideoPanel.Width - 2 * margin - 3 * btOptions.Width - (int)(btOptions.Width * 0.5), (int)Math.Round((float)(BottomControlPanel.Height - btOptions.Height) / 2, 0));

            //SetIButton size
            btLog.Width = (int)(Math.Round((((float)BottomControlPanel.Height * 1.333) - (2 * margin)) * 0.612, 0));
            btLog.Height = (int)Math.Round(btOptions.Width * 0.75);
            //SetIButton location
            btLog.Location = new Point(VideoPanel.Width - 3 * margin - 4 * btOptions.Width - (int)(btOptions.Width * 0.5), (int)Math.Round((float)(BottomControlPanel.Height - btOptions.Height) / 2, 0));
            //SetIButton size
            
            btSecure.Width = (int)(Math.Round((((float)BottomControlPanel.Height * 1.333) - (2 * margin)) * 0.612, 0));
            btSecure.Height = (int)Math.Round(btOptions.Width * 0.75);
            //SetIButton location
            btSecure.Location = new Point(VideoPanel.Width - 4 * margin - 5 * btOptions.Width - (int)(btOptions.Width * 0.5), (int)Math.Round((float)(BottomControlPanel.Height - btOptions.Height) / 2, 0));

            #endregion
            SetPostIntercomButtons(margin);
        }

        /// <summary>
        /// Lays out btPosition1 to btPosition9 in a 3x3 grid of squares of side (width -
        /// 2*margin)/3. The X expression reduces to location.X + column*(side + margin) and Y to
        /// location.Y + margin + row*(side + margin). Example: width 100 and margin 5 give side 30,
        /// and button 5 (row 1, column 1) lands at (X+35, Y+40). A null container leaves everything
        /// unchanged.
        /// </summary>
        private void ShowPresetGroup(Point location, int width, int height, int margin, Control ParentContainer)
        {
            if (ParentContainer != null)
            {
                string btn = "btPosition";
                int marginlevel = 0;
                for (int i = 0; i < 9; i++)
                {
                    Control btPosition = ParentContainer.Controls[btn + (i + 1).ToString()];
                    btPosition.Width = (width - 2 * margin) / 3;
                    btPosition.Height = (width - 2 * margin) / 3;
                    if (i % 3 == 0 && i != 0)
                    {
                        marginlevel++;
                    }
                    btPosition.Location = new Point(
                         location.X + i * margin - marginlevel * 3 * margin + i * btPosition.Width - (3 * marginlevel) * (btPosition.Width),
                        location.Y + margin + marginlevel * btPosition.Height + marginlevel * margin);
                }
            }
        }

        /// <summary>
        /// Any name containing VT1x1, which includes VT1x1Wide, is handled as a synthetic left
        /// double click on the selected view when that view has a camera. That toggles to the
        /// single-view layout, or back to the previous list if the single view is already current.
        /// Other names, or a selection without a camera, load the template directly.
        /// </summary>
        public void SetViewListFromTemplate(string TemplateName)
        {
            //if we're getting one-camera (1x1) setup and we have selected camera on viewlist
            if (TemplateName.IndexOf("VT1x1") != -1  && this.currentViewList != null && this.currentViewList.SelectedView != null && this.currentViewList.SelectedView.Connection != null)
            {
                ViewList_ViewDoubleClick(this.currentViewList.SelectedView, 
                    new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
            }
            else
            {
                LoadViewList(TemplateName);
            }
        }

        /// <summary>
        /// Reuses a pooled list with this template name. Otherwise it builds a new list from
        /// ViewTemplateManager, subscribes to it once, pools it and makes sure it has a MonitorView
        /// record before it becomes current.
        /// </summary>
        public void LoadViewList(string TemplateName)
        {
            ViewList checkedlist = null;
            foreach (ViewList list in viewListPool)
            {
                if (list.Template.Name == TemplateName)
                {
                    checkedlist =list;
                    break;
                }
            }
            if (checkedlist == null)
            {
                checkedlist = new ViewList(ViewTemplateManager.instance.GetTemplateByName(TemplateName));
                SubscribeToListEvent(checkedlist);
                viewListPool.Add(checkedlist);
                // Gives the list a MonitorViewListID before any CameraMonitorView queries or rows
                // use that ID.
                CreateMonitorViewRecord(checkedlist);
            }
            if (checkedlist != null)
            {
                LoadViewList(checkedlist);
            }
            else
            {
                throw new ViewListBuildException(TemplateName);
            }
        }

        
        /// <summary>
        /// Builds the list on first use. Without a form it only records the list as current;
        /// SetMainForm later calls this again with the form present. With a form it parents the
        /// list to the video panel, swaps visibility with the previous list, makes it current, and
        /// raises the change unless a double-click switch is in progress. It then restores the
        /// selection of the previously selected camera, or selects panel 0.
        /// </summary>
        public void LoadViewList(ViewList checkedlist)
        {
            if (checkedlist != null)
            {
                if (!checkedlist.IsBuilded)
                {
                    // Views are built as ViewObj instances on first use only; later calls skip
                    // straight to attaching the list.
                    checkedlist.BuildViewList(typeof(ViewObj));
                }
                if (mainForm != null)
                {
                    Control VideoPanel = mainForm.Controls["mainVideoPanel"];
                    if (VideoPanel != null)
                    {
                        checkedlist.SetParent(VideoPanel);
                        checkedlist.SetSettings(Settings.instance);
                        if (this.CurrentViewList != checkedlist)
                        {
                            // Hiding happens before the new list is shown, so two layouts never
                            // show at once on the panel. Reloading the current list skips both the
                            // hide and the change in the setter.
                            this.CurrentViewList.Hide();
                        }
                        checkedlist.Show();

                        CurrentViewList = checkedlist;

                        if (!this.manualCameraSet)
                        {
                            // The list must already be current here, because the change handler
                            // runs CheckCamerasOnViewList on CurrentViewList.
                            OnCurViewListChanged(this.monitorID, this.OldCurrentViewList, this.CurrentViewList);
                        }

                        bool isSameCameraAssigned = false;
                        if (selectedOldCam != null)
                        {
                            // Selects the first view whose connection's camera matches the
                            // previously selected camera, so the highlight follows the camera into
                            // the new layout.
                            foreach (IAMView view in this.CurrentViewList.Views)
                            {
                                if (view.Connection != null && view.Connection.Camera == selectedOldCam)
                                {
                                    CurrentViewList.SelectPanel(CurrentViewList.Views.IndexOf(view));
                                    isSameCameraAssigned = true;
                                    break;
                                }
                            }
                        }

                        // Lets pending UI messages run after the views are shown and before the
                        // fallback selection.
                        Application.DoEvents();

                        if (!isSameCameraAssigned)
                        {
                            CurrentViewList.SelectPanel(0);
                        }

                        // Records what ended up selected, so the next switch can follow it.
                        if (this.CurrentViewList!=null)
                            this.selectedOldCam = this.CurrentViewList.SelectedCamera;
                    }
                }
                else
                    this.CurrentViewList = checkedlist;
            }
            else
            {
                throw new ViewListBuildException("Empty template");
            }
        }


        /// <summary>
        /// Reuses a pooled list with this ID. Otherwise it creates the list from its MonitorView
        /// row and makes it current without building or showing it; SetMainForm attaches it later.
        /// An unknown ID throws ViewListBuildException.
        /// </summary>
        public void LoadViewList(int viewListID)
        {
            foreach (ViewList list in viewListPool)
            {
                if (list.MonitorViewListID == viewListID)
                {
                    LoadViewList(list);
                    return;
                }
            }
            DataRow row = ViewManager.instance.GetTableRow("MonitorView", "MonitorViewListID = " + viewListID.ToString());
            if (row != null)
            {
                ViewList newlist = new ViewList(row);
                // A saved list whose wide flag differs from the screen is dropped in favor of the
                // default. Example: a saved wide list on a screen now at 1280x1024, which is not
                // wide, is replaced by VT2x2, and the new list object is not pooled.
                if (newlist.Template.IsWide != isWide)
                {
                    if (isWide)
                    {
                        LoadViewList("VT3x2Wide");
                    }
                    else
                    {
                        LoadViewList("VT2x2");
                    }
                    return;
                }
                SubscribeToListEvent(newlist);
                viewListPool.Add(newlist);
                CurrentViewList = newlist;
            }
            else
                throw new ViewListBuildException("MonitorViewListID=" + Convert.ToString(viewListID));
        }
        
        /// <summary>
        /// Reconciles the cameras assigned to this monitor in the current group with the current
        /// list's views. It drops views of cameras no longer assigned, keeps cameras on their saved
        /// panels, places the rest on empty panels and saves those placements. It then starts the
        /// new list's views and stops the old ones on tasks. Cameras that belonged only to the
        /// previous group have their streams closed on a background task. The first flag clears the
        /// current list's views first; the second clears every pooled list.
        /// </summary>
        public void CheckCamerasOnViewList(bool setCurrConnectionToNull = false, bool setAllConnectionToNull = false)
        {
            int GroupID = ViewManager.instance.GetCurrentGroupID();

            DataRow[] cmDataRows = ViewManager.instance.GetTableRows("CameraMonitor", string.Format("MonitorID = {0} and GroupID = {1}", this.monitorID, GroupID));
            List<CamConnection> AvaliableConnections = new List<CamConnection>();
            int prevGroupID = ViewManager.instance.GetPreviousGroupId(this.monitorID);
            List<DataRow> CamerasFromPrevGroup = null;
            // A previous group ID of 0 means there is no earlier group whose cameras would need
            // their streams closed.
            if (prevGroupID != 0)
            {
                DataRow[] cmDataRowsFromPGroup = ViewManager.instance.GetTableRows("CameraMonitor", string.Format("MonitorID = {0} and GroupID = {1}", this.monitorID, prevGroupID));
                if (cmDataRowsFromPGroup.Length > 0)
                {
                    CamerasFromPrevGroup = new List<DataRow>();
                    CamerasFromPrevGroup.AddRange(cmDataRowsFromPGroup);
                }
            }

            CamConnection CurConnection = null;
            foreach (DataRow CDR in cmDataRows)
            {
                if (CDR.RowState != DataRowState.Deleted)
                {
                    if (CamerasFromPrevGroup != null)
                    {
                        // Removes cameras present in both groups from the previous-group list.
                        // What remains are cameras that left the monitor with the group change,
                        // and only their streams are closed at the end. Camera IDs are compared as
                        // strings here.
                        DataRow deleteRow = CamerasFromPrevGroup.Find((r) => { return r["CAMERAID"].ToString() == CDR["CAMERAID"].ToString(); });
                        if (deleteRow != null)
                        {
                            CamerasFromPrevGroup.Remove(deleteRow);
                        }
                    }

                    CurConnection = CamConnectionPool.instance.GetConnectionForCamera(Convert.ToInt32(CDR["CameraID"]));
                    // Cameras without a pooled connection are skipped, and a camera listed twice
                    // adds its connection once.
                    if (CurConnection != null && !AvaliableConnections.Contains(CurConnection))
                    {
                        AvaliableConnections.Add(CurConnection);
                    }
                }
            }
            // Runs before placement so that panels holding cameras no longer assigned are freed,
            // and their players removed, before free panels are collected.
            RemoveUnavaliableConnection(AvaliableConnections);

            bool isCamAdded = false;
            if (AvaliableConnections.Count > 0)
            {
                // A hidden monitor that now has cameras gets a SecondMainForm when it has no form
                // yet. SetMainForm lays out and attaches the list, and Show makes the form visible
                // and persists that.
                if (!visible)
                {

                    if (mainForm == null)
                    {
                        this.SetMainForm(new SecondMainForm(this.monitorID));
                    }
                    this.Show();
                }
                List<CamConnection> PossibleConnection = new List<CamConnection>();
                // Views with no connection are collected while connections are matched, and are
                // removed again if a later connection claims them through its saved panel.
                List<IAMView> freeList = new List<IAMView>();
                // fill currently unused connection
                if (setCurrConnectionToNull || prevGroupID != 0)
                {
                    // A group change clears the current list, so panels are refilled from the new
                    // group's CameraMonitorView rows instead of keeping cameras from the previous
                    // group. ClearConnectionViewList only drops references; the players stay in
                    // playerTable for reuse.
                    ClearConnectionViewList(this.CurrentViewList);
                }
                if (setAllConnectionToNull)
                {
                    foreach (var item in viewListPool)
                    {
                        ClearConnectionViewList(item);
                    }
                }
                foreach (CamConnection connection in AvaliableConnections)
                {
                    if (connection != null)
                    {
                        bool isPosSet = false;
                        // Scans the views in order for a saved CameraMonitorView row that matches
                        // this camera, panel, list and group. Example: with rows camera 3 on panel
                        // 0 and camera 5 on panel 2, camera 3 takes view 0 at once, while camera 5
                        // first marks empty view 1 as free and then takes view 2.
                        foreach (IAMView view in this.CurrentViewList.Views)
                        {
                            string quString = string.Format("CameraID = {0} and PanelNum = {1} and MonitorViewListID = {2} and GroupID = {3}",
                                connection.Camera.CameraID, view.PanelNum, this.CurrentViewList.MonitorViewListID, GroupID);
                            if (ViewManager.instance.FindTableRow("CameraMonitorView", quString))
                            {
                                view.Connection = connection;
                               
                                // Reuses the shared player when one already exists for this
                                // connection, so the same camera on several panels uses one
                                // player.
                                lock (playerTableLock)
                                {
                                    if (this.playerTable.ContainsKey(connection))
                                        view.Player = this.playerTable[connection];
                                }
                                // With no shared player and the camera's stream stopped, the
                                // current list is asked for a player for this connection.
                                if (view.Player == null && currentViewList != null && view.Connection.Camera.VideoStreamState == StreamState.Stopped)
                                    view.Player = this.currentViewList.GetPlayer(view.Connection);
                                if (freeList.Contains(view))
                                {
                                    freeList.Remove(view);
                                }
                                isPosSet = true;
                                break;
                            }
                            else if (!freeList.Contains(view) && view.Connection == null)
                            {
                                // A connection that matches no saved panel has scanned every view,
                                // so all empty views are in the list when placement starts.
                                freeList.Add(view);
                            }
                        }
                        if (!isPosSet && !PossibleConnection.Contains(connection))
                        {
                            // Cameras with no saved panel in this list wait here for the free
                            // panels.
                            PossibleConnection.Add(connection);
                        }
                    }

                }
                // fill new connection
                foreach (CamConnection curConnection in PossibleConnection)
                {
                    // Placement stops when the free panels run out; cameras beyond that stay
                    // unplaced on this layout.
                    if (freeList.Count <= 0)
                    {
                        break;
                    }

                    lock (playerTableLock)
                    {
                        if (this.playerTable.ContainsKey(curConnection))
                            freeList[0].Player = this.playerTable[curConnection];
                    }


                    freeList[0].Connection = curConnection;
                    // Looks for any row of this camera in the list and group regardless of panel,
                    // for example one whose PanelNum matches no view. That row is moved to the
                    // free panel; without one, a new row is added.
                    DataRow tmpRow = ViewManager.instance.GetTableRow("CameraMonitorView",
                        string.Format("CameraID = {0} and MonitorViewListID = {1} and GroupID = {2}", curConnection.Camera.CameraID, CurrentViewList.MonitorViewListID, GroupID));
                    if (tmpRow != null)
                    {
                        tmpRow["PanelNum"] = freeList[0].PanelNum;
                    }
                    else
                    {
                        var cmRow = ViewManager.instance.AddTableRow("CameraMonitorView",(row)=>{
                  
                        if(row.Table.Columns.Contains("MonitorViewListID"))
                        {
                            row["MonitorViewListID"] = CurrentViewList.MonitorViewListID;
                        }
                        if(row.Table.Columns.Contains("CameraID"))
                        {
                            row["CameraID"] = curConnection.Camera.CameraID;
                        }
                        if(row.Table.Columns.Contains("GroupID"))
                        {
                            row["GroupID"] = GroupID;
                        }
                        if(row.Table.Columns.Contains("PanelNum"))
                        {
                            row["PanelNum"] = freeList[0].PanelNum;
                        }});
                        
                    }
                    // Consumes the first free view, so cameras fill free panels in view order.
                    // isCamAdded makes the end of the method save the tables.
                    freeList.Remove(freeList[0]);
                    isCamAdded = true;

                }
            }
            else
            {
                // Monitor 0 is never hidden for lack of cameras here and goes on to switch view
                // states; any other monitor hides and returns without touching the view tasks.
                if (this.monitorID != 0)
                {
                    this.Hide();
                    return;
                }

            }

            Task taskOld = null; // crutch! to provide a camera destruction strictly after frames are resetted.

            // cancel previous loading if it's needed
            if (SetListViewsT != null && SetListViewsT.Status == TaskStatus.Running)
            {
                this.tokenSource.Cancel();
            }
            // Each switch gets a fresh source. The old tasks keep the previous source, which was
            // cancelled above when its task was still running.
            this.tokenSource = new CancellationTokenSource();

            if (oldCurrentViewList != null)
            {
                // The old list's views are turned off with the new list's views passed along. The
                // task it returns is handed to the activation of the new list.
                taskOld = oldCurrentViewList.SetAllViewsState(false, tokenSource, currentViewList.Views);
            }
            if (currentViewList != null)
            {
                SetListViewsT = currentViewList.SetAllViewsState(true, tokenSource, taskOld);
            }
            // A task that finished synchronously clears the switching state at once. Otherwise a
            // continuation clears it later.
            if (SetListViewsT.IsCompleted)
            {
                this.ViewListSwitching = false;
                this.SetListViewsT = null;
            }
            else
            {
                Task switchTask = SetListViewsT;
                // CompareExchange clears SetListViewsT and ViewListSwitching only if the field
                // still holds this switch's task. Example: if a double click started a newer
                // switch meanwhile, this continuation leaves the newer task and its flag alone.
                SetListViewsT.ContinueWith((x) => { if (Interlocked.CompareExchange(ref this.SetListViewsT, null, switchTask) == switchTask) { this.ViewListSwitching = false; } });
            }

            if (CamerasFromPrevGroup != null)
            {
                // Stream closing runs on a pool thread. IsNeedCloseVideoStream decides per camera,
                // so a stream another part of the program still reports as needed stays open.
                Task.Factory.StartNew(() => {
                    foreach (DataRow row in CamerasFromPrevGroup)
                    {
                        CamConnection connection = CamConnectionPool.instance.GetConnectionForCamera(Convert.ToInt32(row["CameraID"]));
                        if (connection != null && connection.Camera.IsNeedCloseVideoStream())
                        {
                            connection.Camera.CloseVideoStream();
                        }
                    }

                });
            }

            // Local helper: drops the player and connection references of every view in a list.
            // The players stay cached in playerTable, so later placement can reattach them by
            // connection.
            void ClearConnectionViewList(ViewList vl)
            {
                foreach (var item in vl.Views)
                {
                    item.Player = null;
                    item.Connection = null;
                }
            }

            if (isCamAdded)
            {
                // Table changes are sent to the data layer only when a camera was placed on a new
                // panel in this call.
                ViewManager.instance.SyncData(new string[] {"CameraMonitor" , "CameraMonitorView" });
            }

            lock (playerTableLock)
            {
                foreach (var player in playerTable)
                {
                    var playerConnection = player.Key;
                    var capturePlayer = player.Value;
                    if (capturePlayer != null)
                    {
                        // Refreshes each cached player's crop flag from its camera's special
                        // parameters. A null camera sets the flag false through the
                        // null-conditional comparison with true.
                        capturePlayer.IsImageCropEnabled = playerConnection.Camera?.SpecialParams.IsImageCropEnabled.HasFlag(ImageCrop.Crop) == true;
                    }
                }
            }
        }

        /// <summary>
        /// Goes through every built list in the pool, not just the current one. For each view whose
        /// connection is not in the available list, it removes and disposes the player, deletes the
        /// CameraMonitorView row for that camera, panel, list and group, and empties the view.
        /// isSyncNeeded is not reset between lists, so after the first deletion every later built
        /// list also sends a sync.
        /// </summary>
        private void RemoveUnavaliableConnection(List<CamConnection> avaliableConnections)
        {
            bool isSyncNeeded = false;
           
            int GroupID = ViewManager.instance.GetCurrentGroupID();
            foreach (var item in viewListPool)
            {
                if (item.IsBuilded)
                {
                    foreach (var view in item.Views)
                    {
                        if (!avaliableConnections.Contains(view.Connection) && view.Connection != null)
                        {
                            lock (this.playerTableLock)
                            {
                                // The removal re-enters playerTableLock, which is allowed because
                                // Monitor locks are re-entrant on the same thread.
                                this.PlayerTableRemovePlayer(view.Connection);
                                isSyncNeeded |= ViewManager.instance.DeleteTableRows("CameraMonitorView", 
                                    string.Format("CameraID = {0} and PanelNum = {1} and MonitorViewListID = {2} and GroupID = {3}",
                                    view.Connection.Camera.CameraID, view.PanelNum, item.MonitorViewListID, GroupID));
                                view.Connection = null;
                            }
                        }

                    }
                    if (isSyncNeeded){
                        ViewManager.instance.SyncData(new string[] { "CameraMonitorView" });
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on lists without an ID. An unnamed list gets its template name plus _View, for
        /// example VT2x2_View. An existing MonitorView row with the same name, template and monitor
        /// is reused; otherwise a row is added, synced, and the ID is read back from it.
        /// </summary>
        private void CreateMonitorViewRecord(ViewList newList)
        {
            if (newList.MonitorViewListID == 0)
            {//no exist record in MonitorViewList DB
                if (newList.MonitorViewName == "")
                {
                    newList.MonitorViewName = newList.Template.Name + "_View";
                }
                DataRow monitorViewRow = ViewManager.instance.GetTableRow("MonitorView",
                string.Format("MonitorViewName = '{0}' and ViewTemplateID = {1} and MonitorID = {2}", (newList.MonitorViewName ?? string.Empty).Replace("'", "''"), newList.Template.ViewTemplateID, this.MonitorID));
                if (monitorViewRow != null)  //we already assign that view to that monitor
                {
                    newList.MonitorViewListID = (int)monitorViewRow["MonitorViewListID"];
                }
                else
                {
                    var dr = ViewManager.instance.AddTableRow("MonitorView", (row) =>
                    {
                        DataTable tbl = row.Table;
                        if (tbl.Columns.Contains("MonitorViewName"))
                        {
                            row["MonitorViewName"] = (newList.MonitorViewName);
                        }
                        if (tbl.Columns.Contains("ViewTemplateID"))
                        {
                            row["ViewTemplateID"] = (newList.Template.ViewTemplateID);
                        }
                        if (tbl.Columns.Contains("MonitorID"))
                        {
                            row["MonitorID"] = (this.MonitorID);
                        }
                    });
                    ViewManager.instance.SyncData(new string[] { "MonitorView" });

                    // The ID is read only after SyncData, so the row must have its
                    // MonitorViewListID by the time the sync returns.
                    newList.MonitorViewListID = Convert.ToInt32(dr["MonitorViewListID"]);
                }
            }
        }

        private void SaveCurrentView()
        {
            // Writes the current list's ID under a per-monitor key, for example
            // Monitor1CurrentView for monitor 1. Dispose calls this, and LoadCurrentView reads the
            // key back on the next start.
            ApplicationEnviroment.ApplicationEnviroment.WriteAppSettings("Monitor" + Convert.ToString(this.MonitorID) + "CurrentView", this.CurrentViewList.MonitorViewListID);
        }
        private void LoadCurrentView()
        {
            // With no saved key, the first MonitorView row of this monitor is loaded instead, so a
            // monitor with saved layouts always gets one of them.
            object loadedView = ApplicationEnviroment.ApplicationEnviroment.ReadAppSettings("Monitor" + Convert.ToString(this.MonitorID) + "CurrentView");
            if (loadedView != null)
            {
                LoadViewList(Convert.ToInt32(loadedView));
            }
            else
            {
                DataRow row = ViewManager.instance.GetTableRow("MonitorView", "MonitorID = " + monitorID.ToString());
                if (row != null)
                {
                    LoadViewList((int)(row["MonitorViewListID"]));
                }
            }

        }

        /// <summary>
        /// Called once when a list enters the pool, so each list's events reach this monitor
        /// exactly once. ParentContainer gives the list a reference back to this monitor.
        /// </summary>
        private void SubscribeToListEvent(ViewList eventSender)
        {
            eventSender.ParentContainer = this;
            eventSender.ViewDoubleClick += new ViewParametrizedActionHandler(ViewList_ViewDoubleClick);
            eventSender.ViewSelecting += new ViewActionHandler(ViewList_ViewSelecting);
            eventSender.SelectedCameraChanged += ViewList_SelectedCameraChanged;
            eventSender.PlayerCleared += ViewList_PlayerCleared;
            eventSender.ViewClick += new ViewParametrizedActionHandler(ViewList_ViewClick);
        }

        public void ClearAllSelect()
        {
            // These three selection helpers only forward to the current list and do nothing before
            // a list is loaded.
            if (this.CurrentViewList != null)
            {
                this.CurrentViewList.ClearAllSelect();
            }
        }



        public void ClearSelect()
        {
            if (this.CurrentViewList != null)
            {
                this.CurrentViewList.ClearSelect();
            }
        }

        public void ClearMultiSelect()
        {
            if (this.CurrentViewList != null)
            {
                this.CurrentViewList.ClearMultiSelect();
            }
        }

        /// <summary>
        /// Applies the device to players already cached in playerTable. Players created after this
        /// call are not changed here.
        /// </summary>
        public void SetSelectedAudioRenderDevice(AudioDeviceInfo selectedAudioRenderDevice)
        {
            lock (playerTableLock)
            {
                foreach (var player in playerTable.Values)
                {
                    player.AudioRenderDevice = selectedAudioRenderDevice;
                }
            }
        }

        /// <summary>
        /// Toggles full screen for the video panel. Entering saves its size and stretches it to the
        /// monitor's full resolution; leaving restores the saved size. The current list is then
        /// reattached so it uses the panel's new size.
        /// </summary>
        public void FullScreenModeSet()
        {
            if (mainForm != null)
            {
                Control mainVideoPanel = mainForm.Controls["mainVideoPanel"];
                if (fullScreenMode)
                {
                    mainVideoPanel.Size = this.oldParentSize;
                    this.fullScreenMode = false;
                }
                else
                {
                    oldParentSize = mainVideoPanel.Size;
                    mainVideoPanel.Size = new Size(resolution.Width, resolution.Height);
                    this.fullScreenMode = true;
                }
                this.CurrentViewList.SetParent(mainVideoPanel);
            }
        }

        public List<IAMView> GetAllViewForCam(IAMCamera camera)
        {

            if (this.CurrentViewList != null)
            {
                return CurrentViewList.GetAllViewForCam(camera);
            }
            // Returns an empty list instead of null when no list is loaded, so callers can iterate
            // without a check.
            return new List<IAMView>();
        }

        /// <summary>
        /// Collects cameras from the cached players and not from the views, so cameras of any
        /// pooled list that still own a player are included, and a camera without a player is not.
        /// With no current list the result is empty.
        /// </summary>
        public List<IAMCamera> GetCamerasForMonitor()
        {
            List<IAMCamera> cameraList = new List<IAMCamera>();

            if (this.CurrentViewList != null)
            {
                lock (playerTableLock)
                {
                    foreach (CamConnection connection in playerTable.Keys)
                    {
                        if (connection.Camera != null)
                        {
                            cameraList.Add(connection.Camera);
                        }
                    }

                }
            }
            return cameraList;
        }

        public void ChangeViewListSettings(Object settings)
        {
            if (CurrentViewList != null)
            {
                CurrentViewList.SetSettings(settings);
            }
        }

        #endregion Creating, Loading and Setting functions

        #region VideoWindow functions
        /// <summary>
        /// Does nothing without a form or when already visible. Otherwise it enables and shows the
        /// form, then writes Visible true to the Monitor row and syncs, but only if that column
        /// exists.
        /// </summary>
        public void Show()
        {
            if (mainForm != null && !Visible)
            {
                mainForm.Show();
                mainForm.Enabled = true;
                visible = true;
                var monitorRow = ViewManager.instance.GetTableRow("Monitor", "MonitorID = " + Convert.ToString(monitorID));
                if (monitorRow != null)
                {
                    ViewManager.instance.EditTableRow(monitorRow,(row) =>
                    {
                        if (row.Table.Columns.Contains("Visible"))
                        {
                            row["Visible"] = visible;
                            ViewManager.instance.SyncData(new string[] { "Monitor" });
                        }
                    } );
                }
            }
        }
        /// <summary>
        /// Counterpart of Show: it disables the form as well as hiding it, and stores Visible false
        /// the same way.
        /// </summary>
        public void Hide()
        {
            if (mainForm != null && Visible)
            {
                mainForm.Hide();
                mainForm.Enabled=false;
                visible = false;
                var monitorRow = ViewManager.instance.GetTableRow("Monitor","MonitorID=" + Convert.ToString(monitorID));
                if (monitorRow != null)
                {
                    ViewManager.instance.EditTableRow(monitorRow,(row) =>
                    {
                        if (row.Table.Columns.Contains("Visible"))
                        {
                            row["Visible"] = visible;
                            ViewManager.instance.SyncData(new string[] { "Monitor" });
                        }
                    });
                }
            }
        }
        /// <summary>
        /// Hides the form without changing the visible flag or the row. Afterwards Show does
        /// nothing, because Visible still reports true.
        /// </summary>
        public void HideForm()
        {
            if (mainForm != null)
            {
                mainForm.Hide();
            }
        }
        #endregion VideoWindow functions

        #region CamPlay functions
        /// <summary>
        /// Returns the cached player for a connection, or creates one through the camera. Returns
        /// null once disposal has started or for a missing connection or camera. A null player from
        /// the camera is not cached, so the next call tries again.
        /// </summary>
        public IAMPlayer GetPlayer(CamConnection connection)
        {
            if (disposing || connection == null || connection.Camera == null)
            {
                return null;
            }
            lock (playerTableLock)
            {
                if (!playerTable.ContainsKey(connection))
                {
                    // Creation happens inside the lock, so two callers asking for the same
                    // connection get one shared player.
                    IAMPlayer player = connection.Camera.GetVideoPlayer();
                    if (player != null)
                    {
                        if (connection.Camera.IsPictureCapturingOn)
                        {
                            // Picture capturing on the camera is turned off when a player is
                            // created for it.
                            connection.Camera.IsPictureCapturingOn = false;
                        }
                        // These subscriptions let the monitor drop the player when the connection
                        // is disposed or the player fails. PlayerTableRemovePlayer undoes both.
                        connection.Disposing += new EventHandler(Connection_Disposing);
                        player.CriticalError += Player_CriticalError;
                        playerTable.Add(connection, player);
                    }
                    return player;
                }
                else  //return instance of player of that camera
                {
                    return playerTable[connection];
                }
            }
        }
        #endregion CamPlay functions

        #region PanelEventsHandlers
        /// <summary>
        /// Raises ViewSelected first and then remembers the view's camera for the next layout
        /// switch. Selecting an empty view leaves the remembered camera unchanged.
        /// </summary>
        private void ViewList_ViewSelecting(IAMView sender)
        {
            OnViewSelecting(this, sender);

            if (sender != null && sender.Connection != null && sender.Connection.Camera != null)
            {
                selectedOldCam = sender.Connection.Camera;
            }
        }
        /// <summary>
        /// Toggles between the current layout and the single-view layout. It is ignored while a
        /// switch is in progress or when the view has no camera. Parameters other than mouse
        /// arguments are ignored without setting the switching flag, and any button other than the
        /// left one clears it again.
        /// </summary>
        private void ViewList_ViewDoubleClick(IAMView sender, object Parameter)
        {
            if (!this.ViewListSwitching && sender?.Connection != null)
            {

                if (Parameter is MouseEventArgs)
                {
                    ViewListSwitching = true;
                    if ((Parameter as MouseEventArgs).Button == MouseButtons.Left)
                    {
                        if (this.CurrentViewList.Template.Name != "VT1x1Wide" && this.CurrentViewList.Template.Name != "VT1x1")
                        {
                            // The flag makes LoadViewList skip its own change notification. The
                            // camera is assigned to view 0 first, and the switch is started by the
                            // OnCurViewListChanged call further down.
                            this.manualCameraSet = true;
                            if (isWide)
                            {
                                LoadViewList("VT1x1Wide");
                            }
                            else
                            {
                                LoadViewList("VT1x1");
                            }

                            // ContextMenu_SetCamera both assigns the camera and saves the single
                            // list's panel layout. When view 0 already holds this connection, only
                            // the cached player is reattached.
                            if (sender.Connection != this.CurrentViewList.Views[0].Connection)
                            {
                                this.ContextMenu_SetCamera(sender.Connection, this.CurrentViewList.Views[0]);
                            }
                            else
                            {
                                lock (this.playerTableLock)
                                {
                                    if (this.playerTable.ContainsKey(sender.Connection))
                                    {
                                        this.CurrentViewList.Views[0].Player = this.playerTable[sender.Connection];
                                    }
                                }
                            }


                            // manualCameraSet is still true here, so the handler takes the manual
                            // branch: it starts the view state task and clears ViewListSwitching
                            // when that task finishes.
                            OnCurViewListChanged(monitorID, oldCurrentViewList, currentViewList);

                            selectedOldCam = sender.Connection.Camera;

                            this.manualCameraSet = false;
                        }
                        else
                        {
                            if ((this.CurrentViewList.Template.Name == "VT1x1Wide" || this.CurrentViewList.Template.Name == "VT1x1")
                                && this.OldCurrentViewList != null) //double click on single camera OldCurrentViewList can be still null while event is firing
                            {
                                // Only the view's reference to the player is dropped; the player
                                // stays in playerTable for the list being restored.
                                this.CurrentViewList.Views[0].Player = null;
                            }
                            if (this.OldCurrentViewList != null)
                            {
                                // Returning goes through the normal path: LoadViewList raises the
                                // change, and CheckCamerasOnViewList refills the old layout and
                                // clears the switching flag once its task completes.
                                LoadViewList(this.OldCurrentViewList);
                            }
                            else
                            {
                                ViewListSwitching = false;
                            }
                        }
                    }
                    else
                    {
                        ViewListSwitching = false;
                    }
                }
            }
        }

        /// <summary>
        /// A right click on a form-backed monitor opens a new context menu listing the current
        /// group's cameras. Choosing one calls ContextMenu_SetCamera for the clicked view.
        /// </summary>
        private void ViewList_ViewClick(IAMView sender, Object Parameter)
        {
            if (Parameter is MouseEventArgs)
            {
                MouseEventArgs e = Parameter as MouseEventArgs;
                if (e.Button == MouseButtons.Right && this.mainForm != null)
                {
                    var currGroupConnenctionsList = GetCurrentGroupConnectionsList();
                    MonitorContextMenu MonContextMenu = new MonitorContextMenu(this, currGroupConnenctionsList, this.CurrentViewList, sender);
                    MonContextMenu.SetCamera += ContextMenu_SetCamera;
                    MonContextMenu.Show(sender.VisualControl, e.Location);
                }
            }
        }

        /// <summary>
        /// A group ID of -1 returns every pooled connection. Otherwise the CameraGroup view is
        /// filtered to the group and connections are kept in pool order. A camera listed in several
        /// matching rows is added once per row.
        /// </summary>
        private List<CamConnection> GetCurrentGroupConnectionsList()
        {
            List<CamConnection> ConnectionsAtGroup = new List<CamConnection>();
            List<CamConnection> ConnectionsFromList = CamConnectionPool.instance.GetConnectionList();
            int currGroupId = ViewManager.instance.GetCurrentGroupID();
            if (currGroupId == -1)
            {
                return ConnectionsFromList;
            }
            DataView dataView = ViewManager.instance.GetDataViewForTable("CameraGroup");
            dataView.RowFilter = "GroupID = " + currGroupId.ToString();
            foreach (CamConnection item in ConnectionsFromList)
            {
                for (int i = 0; i < dataView.Count; i++)
                {
                    if (Convert.ToInt32(dataView[i]["CameraID"]) == item.Camera.CameraID)
                    {
                        ConnectionsAtGroup.Add(item);
                    }
                }
            }
            return ConnectionsAtGroup;
        }

        /// <summary>
        /// Pure forwarding, so a handler's cancel decision reaches the list through the shared args
        /// object.
        /// </summary>
        private void ViewList_SelectedCameraChanged(IAMCamera oldCam, IAMCamera newCam, CancelEventArgs args)
        {
            OnSelectedCameraChanged(oldCam, newCam, args);
        }
        #endregion PanelEventsHandlers

        #region CamEventsHandlers

        private void ViewList_PlayerCleared(IAMView sender, object Parameter)
        {
            // A view without a connection leads to nothing being removed.
            PlayerTableRemovePlayer(sender.Connection);
        }
        /// <summary>
        /// Removes the entry and the Disposing subscription while holding the lock. Stopping and
        /// disposing the player happen later on a pool thread, so the lock is not held during that
        /// work.
        /// </summary>
        private void PlayerTableRemovePlayer(CamConnection connection)
        {
            if (connection == null)
                return;
            lock (playerTableLock)
            {
                if (playerTable.ContainsKey(connection))
                {
                    IAMPlayer removePlayer = playerTable[connection];
                    playerTable.Remove(connection);
                    connection.Disposing -= Connection_Disposing;

                    PlayerDisposeAsync(removePlayer);
                }
            }
        }

        /// <summary>
        /// Unhooks CriticalError first, so a failure during Stop or Dispose does not re-enter
        /// Player_CriticalError. Exceptions are published instead of escaping the task.
        /// </summary>
        private void PlayerDisposeAsync(IAMPlayer player)
        {
            if (player == null)
            {
                return;
            }
            Task.Run(() =>
            {
                try
                {
                    player.CriticalError -= Player_CriticalError;
                    player.Stop();
                    player.Dispose();
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(ex);
                }
            });
        }

        /// <summary>
        /// Finds every connection whose cached player is the failing one and deletes those cameras'
        /// CameraMonitor rows for this monitor and group. If rows were deleted, the available set
        /// is rebuilt from this monitor's remaining CameraMonitor rows in any group, and
        /// RemoveUnavaliableConnection clears and disposes what is no longer listed. The exception
        /// is published in every case.
        /// </summary>
        private void Player_CriticalError(IAMPlayer sender, Exception exception)
        {
            List<CamConnection> corruptedConnections = new List<CamConnection>();
            // Matches are only collected under the lock. Table deletions and the cleanup run after
            // it is released, and the cleanup takes the lock again itself.
            lock (playerTableLock)
            {
                foreach (var keyValue in playerTable)
                {
                    IAMPlayer player = keyValue.Value;
                    CamConnection connection = keyValue.Key;
                    if (player == sender)
                    {
                        corruptedConnections.Add(connection);
                    }
                }
            }
            bool isSyncNeeded = false;
            
            int GroupID = ViewManager.instance.GetCurrentGroupID();
            foreach (CamConnection item in corruptedConnections)
            {
                isSyncNeeded |= ViewManager.instance.DeleteTableRows("CameraMonitor", "CameraID=" + item.Camera.CameraID +
                    " and MonitorID=" + this.MonitorID + " and GroupID=" + GroupID);
            }

            if (isSyncNeeded)
            {
                ViewManager.instance.SyncData(new string[] { "CameraMonitor" });

                DataRow[] monitorConnection = ViewManager.instance.GetTableRows("CameraMonitor", "MonitorID = " + Convert.ToString(this.monitorID));
                List<CamConnection> avaliableConnections = new List<CamConnection>();
                CamConnection CurConnection = null;
                foreach (DataRow CDR in monitorConnection)
                {
                    if (CDR.RowState != DataRowState.Deleted)
                    {
                        CurConnection = CamConnectionPool.instance.GetConnectionForCamera(Convert.ToInt32(CDR["CameraID"]));
                        if (CurConnection != null && !avaliableConnections.Contains(CurConnection))
                        {
                            avaliableConnections.Add(CurConnection);
                        }
                    }
                }
                RemoveUnavaliableConnection(avaliableConnections);
            }
            ExceptionManager.Publish(exception);
        }
        #endregion CamEventsHandlers

        #region ContextMenu
        private void ContextMenu_SetCamera(CamConnection connection, IAMView view)
        {
            // Saves the whole current list's layout and then starts a profile refresh, so the
            // choice is stored before anything reloads.
            view.Connection = connection;
            SaveCameraPosition(this.currentViewList);
            ViewManager.instance.UpdateCurrentProfilesAsync();
        }
        #endregion ContextMenu

        #region Other Events
        private void Connection_Disposing(object sender, EventArgs e)
        {
            // A sender that is not a CamConnection becomes null and is ignored by
            // PlayerTableRemovePlayer.
            PlayerTableRemovePlayer(sender as CamConnection);
        }
        #endregion Other Events

        #region SaveSettings
        /// <summary>
        /// Stores the new resolution in the Monitor row and in newResolution, but only when the row
        /// has a Resolution column. The layout keeps using resolution until the program applies it
        /// elsewhere. SyncData runs even when no row was found.
        /// </summary>
        public void SetResolution(VideoResolution resolution)
        {
            var monitorRow = ViewManager.instance.GetTableRow("Monitor","MonitorID=" + Convert.ToString(monitorID));
            if (monitorRow != null)
            {
                ViewManager.instance.EditTableRow(monitorRow,(row) =>
                    {
                        if (row.Table.Columns.Contains("Resolution"))
                        {
                            row["Resolution"] =(resolution.Representation);
                            newResolution = resolution;
                        }
                    });
            }
            ViewManager.instance.SyncData(new string[] { "Monitor" });
        }

        /// <summary>
        /// Merges connections from every pooled list in first-seen order, with duplicates dropped.
        /// </summary>
        public List<CamConnection> GetConnectionList()
        {
            List<CamConnection> connectionList = new List<CamConnection>();
            if (viewListPool != null)
            {
                foreach (var item in viewListPool)
                {
                    foreach (CamConnection connection in item.GetConnectionList())
                    {
                        if (!connectionList.Contains(connection))
                        {
                            connectionList.Add(connection);
                        }
                    }
                }
            }
            return connectionList;
        }

        /// <summary>
        /// Makes the CameraMonitorView rows of this list and group match the views. A view with a
        /// camera updates or creates the row for its panel. Rows for panels that are now empty are
        /// deleted. Example: views panel 0 = camera 3 and panel 1 = empty, against rows panel 0 =
        /// camera 5 and panel 1 = camera 8, change the first row to camera 3 and delete the second.
        /// Tables are synced only if something changed.
        /// </summary>
        private void SaveCameraPosition(ViewList savedList)
        {
            if (savedList == null || savedList.Views == null)
            {
                return;
            }
            bool isRowChanging = false;
            DataRow cameraMonitorView = null;
            int GroupID = ViewManager.instance.GetCurrentGroupID();

            List<DataRow> dataRowsForPDelete = new List<DataRow>();

            foreach (IAMView view in savedList.Views)
            {
                if (view.Connection != null)
                {
                    cameraMonitorView = null;
                    cameraMonitorView = ViewManager.instance.GetTableRow("CameraMonitorView",
                        string.Format("MonitorViewListID = {0} and PanelNum = {1} and GroupID = {2}", savedList.MonitorViewListID, view.PanelNum, GroupID));
                    if (cameraMonitorView != null)
                    {
                        // Every row that matches a view with a camera is recorded, so the cleanup
                        // loop below keeps it.
                        dataRowsForPDelete.Add(cameraMonitorView);
                        if (view.Connection.Camera.CameraID != (int)cameraMonitorView["CameraID"])
                        {
                            cameraMonitorView["CameraID"] = view.Connection.Camera.CameraID;
                            isRowChanging = true;
                        }
                    }
                    else
                    {
                        cameraMonitorView = ViewManager.instance.AddTableRow("CameraMonitorView",(row)=>
                            {
                                DataTable tbl = row.Table;
                                if (tbl.Columns.Contains("MonitorViewListID"))
                                {
                                    row["MonitorViewListID"]=(savedList.MonitorViewListID);
                                }
                                if (tbl.Columns.Contains("PanelNum"))
                                {
                                    row["PanelNum"]=(view.PanelNum);
                                }
                                if (tbl.Columns.Contains("CameraID"))
                                {
                                    row["CameraID"]=(view.Connection.Camera.CameraID);
                                }
                                if (tbl.Columns.Contains("GroupID"))
                                {
                                    row["GroupID"]=(GroupID);
                                }

                            } );
                        dataRowsForPDelete.Add(cameraMonitorView);
                        isRowChanging = true;
                    }
                }
            }

            // Rows already marked deleted are skipped, because reading a deleted row's fields
            // would throw.
            foreach (DataRow DR in ViewManager.instance.GetTableRows("CameraMonitorView", string.Format("MonitorViewListID = {0} and GroupID = {1}", savedList.MonitorViewListID, GroupID)))
            {
                if (DR.RowState != DataRowState.Deleted)
                {
                    if (!dataRowsForPDelete.Contains(DR))
                    {
                        ViewManager.instance.DeleteTableRow(DR);
                        isRowChanging = true;
                    }
                }
            }

            if (isRowChanging)
            {
                ViewManager.instance.SyncData(new string[] { "CameraMonitorView" });
            }
        }


        /// <summary>
        /// Only the current list's connections, deduplicated, unlike GetConnectionList, which
        /// covers the whole pool.
        /// </summary>
        public List<CamConnection> GetCurViewConnectionList()
        {
            List<CamConnection> connectionList = new List<CamConnection>();
            if (CurrentViewList != null)
            {
                foreach (IAMView view in CurrentViewList.Views)
                {
                    if (view.Connection != null && !connectionList.Contains(view.Connection))
                    {
                        connectionList.Add(view.Connection);
                    }
                }
            }
            return connectionList;
        }

        /// <summary>
        /// Switches audio on every cached player, including players of cameras in lists that are
        /// not current.
        /// </summary>
        public void SetAudioState(bool isAudioOn)
        {
            lock (playerTableLock)
            {
                foreach (IAMPlayer player in playerTable.Values)
                {
                    if (player != null)
                    {
                        player.IsAudioOn = isAudioOn;
                    }
                }
            }
        }
        /// <summary>
        /// Matches players by the camera's MAC address and channel rather than by object, so every
        /// connection to the same device channel changes together. A null camera does nothing.
        /// </summary>
        public void SetAudioState(IAMCamera camera, bool isAudioOn)
        {
            if (camera == null)
            {
                return;
            }
            lock (playerTableLock)
            {
                foreach (var keyValue in playerTable)
                {
                    CamConnection connection = keyValue.Key;
                    IAMPlayer player = keyValue.Value;
                    if (connection.Camera != null && player != null &&
                        ToolsClass.CompareMac(connection.Camera.MacAddress, camera.MacAddress)
                        && connection.Camera.conString.channel == camera.conString.channel)
                    {
                        player.IsAudioOn = isAudioOn;
                    }
                }
            }
        }
        #endregion SaveSettings

        #region Monitor EventInvokes
        /// <summary>
        /// In the normal mode, a visible form runs CheckCamerasOnViewList, which places cameras and
        /// switches view states, and then the event is raised at once. In the manual mode used by
        /// the double-click switch, the state switch is started here, and the event is raised only
        /// after its task completes. In both modes the old list's panel layout is saved when the
        /// template changes.
        /// </summary>
        private void OnCurViewListChanged(int monitorNum, ViewList oldViewList, ViewList newViewList)
        {
            if (!manualCameraSet)
            {
                if (this.mainForm != null && this.mainForm.Visible)
                {
                    this.CheckCamerasOnViewList();
                }
                if (curViewListChanged != null)
                {
                    curViewListChanged(monitorNum, oldViewList, newViewList);
                }
            }
            else
            {
                // Clears the switching state and raises the event. It runs directly or as a
                // continuation, so it always runs after the view state task.
                Action action = new Action(() => {
                    ViewListSwitching = false;
                    SetListViewsT = null;
                    if (curViewListChanged != null)
                    {
                        curViewListChanged(monitorNum, oldViewList, newViewList);
                    }
                });
                // Same cancel, restart and chaining sequence as the end of CheckCamerasOnViewList,
                // but without placing cameras, since the double-click handler has already set view
                // 0.
                Task taskOld = null;
                // cancel previous loading if it's needed
                if (SetListViewsT != null && SetListViewsT.Status == TaskStatus.Running)
                {
                    this.tokenSource.Cancel();
                }
                this.tokenSource = new CancellationTokenSource();
                if (oldViewList != null)
                {
                    taskOld = oldViewList.SetAllViewsState(false, tokenSource, newViewList.Views);
                }
                if (newViewList != null)
                {
                    SetListViewsT = newViewList.SetAllViewsState(true, tokenSource, taskOld);
                }

                if (SetListViewsT.IsCompleted)
                {
                    action();
                }
                else
                {
                    // A switch that a later one replaced skips this action, so it neither drops
                    // the later task nor clears ViewListSwitching while that one still runs.
                    Task switchTask = SetListViewsT;
                    SetListViewsT.ContinueWith((x) => { if (Interlocked.CompareExchange(ref this.SetListViewsT, null, switchTask) == switchTask) { action(); } }, TaskContinuationOptions.NotOnCanceled);
                }
            }
            // Example: going from VT2x2 to VT1x1 saves the 2x2 panel layout, while reloading the
            // same template saves nothing. A null old list compares unequal to the new name, and
            // SaveCameraPosition returns at once for null.
            if ((oldViewList?.Template?.Name != newViewList?.Template?.Name))
            {
                this.SaveCameraPosition(oldViewList);
            }
        }
        private void OnViewSelecting(Monitor sender, IAMView selectedView)
        {
            if (viewSelected != null)
            {
                viewSelected(sender, selectedView);
            }
        }
        private void OnSelectedCameraChanged(IAMCamera oldCam, IAMCamera newCam, CancelEventArgs args)
        {
            if (selectedCameraChanged != null)
            {
                selectedCameraChanged(oldCam, newCam, args);
            }
        }
        #endregion Monitor EventInvokes

        #region Dispose
        /// <summary>
        /// Order matters. The flag stops GetPlayer from creating new players, the current view ID
        /// is saved while CurrentViewList is still valid, and every player is unhooked and disposed
        /// synchronously under the lock. The pooled lists are disposed next, and Disposed is raised
        /// last. The form itself is not disposed here.
        /// </summary>
        public void Dispose()
        {
            disposing = true;
            SaveCurrentView();
            lock (playerTableLock)
            {
                foreach (var keyValue in playerTable)
                {
                    keyValue.Key.Disposing -= Connection_Disposing;
                    keyValue.Value.CriticalError -= Player_CriticalError;
                    keyValue.Value.Dispose();
                }
                playerTable.Clear();
            }
            for (int i = 0; i < viewListPool.Count; i++)
            {
                viewListPool[i].Dispose();
            }
            OnDisposed();
        }

        private void OnDisposed()
        {
            // IsDisposed is set before the event, so handlers already see the monitor as disposed.
            this.IsDisposed = true;
            if (disposed != null)
                disposed();
        }
        #endregion Dispose

        #region Helpers
        /// <summary>
        /// Returns cameras of visible views marked SelectedForPlayback that have a connection, in
        /// view order.
        /// </summary>
        public List<IAMCamera> GetCamerasForPlayback()
        {
            List<IAMCamera> retVal = new List<IAMCamera>();

            var ViewList = currentViewList.GetVisibleViewsList();

            foreach (var view in ViewList)
            {
                if (view != null && view.Status == VideoPanelStatus.SelectedForPlayback && view.Connection!=null)
                {
                    retVal.Add(view.Connection.Camera);
                }
            }

            return retVal;
        }
        /// <summary>
        /// Same walk over visible views, keeping every camera that is connected.
        /// </summary>
        public List<IAMCamera> GetVisibleOnViewsCameras()
        {
            List<IAMCamera> retVal = new List<IAMCamera>();

            var ViewList = currentViewList.GetVisibleViewsList();

            foreach (var view in ViewList)
            {
                if (view != null && view.Connection != null)
                {
                    retVal.Add(view.Connection.Camera);
                }
            }

            return retVal;
        }

        public static Size GetHardwareScreenResolution(Screen screen)
        {
            // Без user32 (Mono): режим экрана из Screen.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return screen.Bounds.Size;
            // dmSize must hold the structure's size before the call, as the Win32 API requires.
            // The returned width and height are the active display mode in pixels.
            DEVMODE dm = new DEVMODE();
            dm.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
            EnumDisplaySettings(screen.DeviceName, -1, ref dm);
            return new Size(dm.dmPelsWidth, dm.dmPelsHeight);
        }
        public static Point GetHardwareScreenLocation(Screen screen)
        {
            // Без user32 (Mono): режим экрана из Screen.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return screen.Bounds.Location;
            // dmPositionX and dmPositionY are the display's top-left corner on the virtual
            // desktop, which SetMainForm uses to place the form.
            DEVMODE dm = new DEVMODE();
            dm.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
            EnumDisplaySettings(screen.DeviceName, -1, ref dm);
            return new Point(dm.dmPositionX, dm.dmPositionY);
        }
        #endregion Helpers

    }
}
