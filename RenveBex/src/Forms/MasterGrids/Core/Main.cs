/*
 * Runs a WinForms editor that places cameras on a rows-by-columns grid of video panels for a
 * chosen group and monitor, then saves the layout. The constructor pauses live video on every view
 * list, reads the Groups, CameraGroup, Monitor and CameraMonitor data views, builds the camera
 * list, fills the combo boxes and wires the control handlers. Picking a group or monitor tears
 * down the grid and reloads the saved layout from the UserGrid table, while the size combo boxes
 * build a fresh empty grid. The cells live in _parameter.DeviceInGrid, indexed [row, column], and
 * every loop reads _countHeight and _countWidth as its bounds, so the array and both counts must
 * change together. Merging, splitting, drag-and-drop and removal edit cells in place and redraw,
 * saving passes a percentage-based template and the cell data to History, and closing the form
 * restarts video.
 */
namespace RenveBex.Forms.MasterGrids.Core
{
    using Peldatro.CamManager;
    using Peldatro.Camera;
    using RenveBex.Forms.MasterGrids.Core.Class;
    using RenveBex.Forms.MasterGrids.Core.Enums;
    using RenveBex.Forms.MasterGrids.Core.Struct;
    using RenveBex.Forms.MasterGrids.Core.Worker;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;
    using Peldatro.ViewManager;
    using Peldatro.ViewManager.UserGrid.Core;

    public class Main
    {

        #region Fields

        /// <summary>
        /// Source of camera objects and their live connections, looked up by camera id when a cell
        /// is given a device.
        /// </summary>
        private CamConnectionPool _connectionPool;
        /// <summary>
        /// Shared state with the other grid workers: the view controls, the cell array, the device,
        /// group and monitor lists, and the selected group and monitor ids.
        /// </summary>
        private Parameters _parameter;
        private FormEvents _events;
        /// <summary>
        /// Tracks which cells the user has selected; merge, split and remove act on its selection
        /// list.
        /// </summary>
        private SelectorGrid _selectorGrid;
        private History _history;

        /// <summary>
        /// Last combo box indexes seen by the selection handlers. They start at -1 so the first
        /// programmatic selection is treated as a change and loads a grid.
        /// </summary>
        private int _selectedIndexGroup = -1;
        private int _selectedIndexMonitor = -1;
        /// <summary>
        /// Grid size in cells. These are the loop bounds over _parameter.DeviceInGrid and must
        /// match that array's dimensions.
        /// </summary>
        private int _countWidth;
        private int _countHeight;
        /// <summary>
        /// Pixel size of a single 1x1 cell, from CalculateSizeOne. A merged cell is this times its
        /// span.
        /// </summary>
        private int _widthOneNode;
        private int _heightOneNode;
        /// <summary>
        /// Height of the video panel when the editor opened. Monitor changes scale from this value,
        /// so repeated changes do not compound.
        /// </summary>
        private int _representVideoPanelDevicesHeight;

        private DataView _groupsView;
        private DataView _cameraGroupView;
        private DataView _monitorsView;
        private DataView _cameraMonitorView;

        /// <summary>
        /// True while LoadGrid writes the size combo boxes, so their change handlers do not rebuild
        /// an empty grid over the layout being loaded.
        /// </summary>
        private bool _isLoadingGrid;

        #endregion

        #region Constructor

        /// <summary>
        /// Stops video on every view list first, so the editor's panels are the only ones drawing
        /// while it is open. IdMonitor starts as the first monitor row's id, so a grid load
        /// triggered by selecting a group during setup queries a real monitor.
        /// </summary>
        public Main(CamConnectionPool connectionPool, Parameters parameter, FormEvents events)
        {
            //Останавливаем трансляции ViewList
            SetStatusAllViewList(false);

            _isLoadingGrid = false;
            _selectorGrid = new SelectorGrid(parameter, events);
            _history = new History(parameter, events);

            _connectionPool = connectionPool;
            _parameter = parameter;
            _events = events;
            _representVideoPanelDevicesHeight = _parameter.View.RepresentVideoPanelDevices.Height;

            _groupsView = ViewManager.instance.GetDataViewForTable("Groups");
            _cameraGroupView = ViewManager.instance.GetDataViewForTable("CameraGroup");
            _monitorsView = ViewManager.instance.GetDataViewForTable("Monitor");
            _cameraMonitorView = ViewManager.instance.GetDataViewForTable("CameraMonitor");

            if (_monitorsView.Count > 0)
            {
                _parameter.IdMonitor = Int32.Parse(_monitorsView[0]["MonitorId"].ToString());
            }

            _parameter.View.FormMain.FormClosing += FormMainClosingHandler;
            _parameter.View.ButtonCombineGrid.Click += CombineGridsHandler;
            _parameter.View.ButtonSprinkleGrid.Click += ButtonSprinkleGridHandler;
            _parameter.View.ButtonSprinkleAll.Click += ButtonSprinkleAllHandler;
            _parameter.View.ButtonRemoveAllDeviceInGrid.Click += RemoveAllHandler;
            _parameter.View.ButtonSaveGrid.Click += CreateGridHandler;

            _parameter.View.ComboBoxMonitors.SelectedIndexChanged += ComboBoxMonitorsSelectedIndexChangedHandler;
            _parameter.View.ComboBoxGroup.SelectedIndexChanged += ComboBoxGroupSelectedIndexChangedHandler;

            _parameter.View.ContextMenuStripVideoPanel.Items[0].Click += ContextMenuStripVideoPanelMergeHandler;
            _parameter.View.ContextMenuStripVideoPanel.Items[1].Click += ContextMenuStripVideoPanelSprinkleHandler;
            _parameter.View.ContextMenuStripVideoPanel.Items[2].Click += ContextMenuStripVideoPanelRemoveDeviceHandler;

            _parameter.View.ComboBoxWidth.SelectedIndexChanged += ComboBoxWidthSelectedIndexChangedHandler;
            _parameter.View.ComboBoxHeight.SelectedIndexChanged += ComboBoxHeightSelectedIndexChangedHandler;

            // The handlers are attached before these calls, so the selection that UpdateListGroup
            // and UpdateListMonitors make by code raises SelectedIndexChanged and runs the group
            // and monitor handlers, which load the saved grid. Devices must be built first because
            // those handlers show the device list.
            UpdateListDevice();
            UpdateListGroup();
            UpdateListMonitors();
        }

        #endregion

        #region Private Voids

        /// <summary>
        /// Rebuilds _parameter.Devices from the connection pool, joining each camera with its
        /// CameraGroup rows for group memberships and its CameraMonitor rows for monitor ids. Each
        /// join is a full scan of the view per camera. A group id with no matching Groups row is
        /// still added, without a name, and duplicate link rows give duplicate entries.
        /// </summary>
        private void UpdateListDevice()
        {
            _parameter.Devices = new List<SCamera>();
            List<IAMCamera> devices = _connectionPool.GetCameraList();

            for (int i = 0; i < devices.Count; i++)
            {
                SCamera camera = new SCamera(devices[i].CameraID, devices[i].DeviceName, devices[i].CamModel, devices[i].conString.ip, devices[i].conString.port);

                for (int j = 0; j < _cameraGroupView.Count; j++)
                {
                    // The unboxing casts require these columns to hold boxed int values; any other
                    // stored type throws InvalidCastException.
                    if ((int)_cameraGroupView[j]["CameraId"] == camera.ID)
                    {
                        SBase group = new SBase((int)_cameraGroupView[j]["GroupId"]);

                        for (int k = 0; k < _groupsView.Count; k++)
                        {
                            if ((int)_groupsView[k]["GroupId"] == group.ID)
                            {
                                group.Name = _groupsView[k]["GroupName"].ToString();
                                break;
                            }
                        }

                        camera.Groups.Add(group);
                    }
                }

                for (int m = 0; m < _cameraMonitorView.Count; m++)
                {
                    if ((int)_cameraMonitorView[m]["CameraId"] == camera.ID)
                    {
                        camera.Monitors.Add((int)_cameraMonitorView[m]["MonitorId"]);
                    }
                }

                _parameter.Devices.Add(camera);
            }
        }

        /// <summary>
        /// Turns DisplayVideo on or off for each monitor that currently has a view list; monitors
        /// without one are skipped.
        /// </summary>
        private void SetStatusAllViewList(bool value)
        {
            for (int i = 0; i < ViewManager.instance.GetMonitorList.Count; i++)
            {
                if (ViewManager.instance.GetMonitorList[i].CurrentViewList != null)
                {
                    ViewManager.instance.GetMonitorList[i].CurrentViewList.DisplayVideo = value;
                }
            }
        }

        /// <summary>
        /// Groups is keyed by row position, which equals the combo box index, not by group id, so
        /// the group handler can look a group up from SelectedIndex.
        /// </summary>
        private void UpdateListGroup()
        {
            _parameter.View.ComboBoxGroup.Items.Clear();
            _parameter.Groups = new Dictionary<int, SGroup>();

            for (int i = 0; i < _groupsView.Count; i++)
            {
                // IsSelected must be stored as a boxed short for this cast. A row equal to 1 marks
                // the group that starts selected.
                SGroup group = new SGroup(Int32.Parse(_groupsView[i]["GroupId"].ToString()), _groupsView[i]["GroupName"].ToString(), (short)_groupsView[i]["IsSelected"] == 1);

                _parameter.Groups[i] = group;
                _parameter.View.ComboBoxGroup.Items.Add(group.Disposition.Name);

                // If several rows are marked selected, each one overwrites the previous, so the
                // last one stays selected.
                if (group.IsSelected)
                {
                    _parameter.IdGroup = group.Disposition.ID;
                    // Setting SelectedIndex here, before _selectedIndexGroup is updated, raises
                    // the group handler, which sees a changed index and loads that group's grid.
                    _parameter.View.ComboBoxGroup.SelectedIndex = i;
                    _selectedIndexGroup = i;
                }
            }
        }

        /// <summary>
        /// Fills _parameter.Monitors by row position, so the combo index maps straight to a
        /// monitor, and names each one by appending its one-based position to the Monitor1 text,
        /// for example a prefix followed by "2" for the second row.
        /// </summary>
        private void UpdateListMonitors()
        {
            _parameter.View.ComboBoxMonitors.Items.Clear();

            for (int i = 0; i < _monitorsView.Count; i++)
            {
                // The Resolution text is turned into a pixel size by Parameters; the monitor
                // handler later reads it back through GetSelectedMonitorResolution.
                Size size = _parameter.GetMonitorResolution(_monitorsView[i]["Resolution"].ToString());

                _parameter.Monitors[i] = new SMonitor(Int32.Parse(_monitorsView[i]["MonitorId"].ToString())
                    , MainAppMessages.Monitor1 + (i + 1).ToString()
                    , size.Width, size.Height
                    , _monitorsView[i]["Visible"].ToString().Equals("1"));

                _parameter.View.ComboBoxMonitors.Items.Add(_parameter.Monitors[i].Name);
            }

            if (_monitorsView.Count > 0)
            {
                // Like the group list, this programmatic selection runs the monitor handler, which
                // sets IdMonitor, resizes the panel and loads the grid for the current group.
                _parameter.View.ComboBoxMonitors.SelectedIndex = 0;
                _selectedIndexMonitor = 0;
            }
        }

        /// <summary>
        /// Refills the device table through a callback that Parameters invokes per device it
        /// accepts. Column 0 holds the camera id as text, which the drag-drop handler parses back,
        /// and column 1 is a running number starting at 1.
        /// </summary>
        private void UpdateDevices()
        {
            _parameter.View.DataGridViewDevices.Rows.Clear();
            int countRow = 0;

            _parameter.CheckAllDeviceWithAdditionalFunction
                (new Action<SCamera>((device) =>
                {
                    // countRow is captured by the lambda, so the pre-increment numbers rows 1, 2,
                    // 3 in the order the callback is invoked.
                    _parameter.View.DataGridViewDevices.Rows.Add(device.ID.ToString(), (++countRow).ToString(), device.Name, device.Ip, device.Port.ToString(), device.Model);
                }));

            _parameter.View.DataGridViewDevices.Refresh();
        }

        /// <summary>
        /// Looks up the saved layout for the current IdGroup and IdMonitor pair, so both must be
        /// set before this runs.
        /// </summary>
        private void LoadGrid()
        {
            //Загружаем раскладку из БД
            DataRow row = ViewManager.instance.GetTableRow("UserGrid", $"GroupID = '{_parameter.IdGroup}' and MonitorID = '{_parameter.IdMonitor}'");

            // Writing the size combo boxes below can raise SelectedIndexChanged; with this flag
            // set, their handlers skip CreateGrid and leave the loaded layout alone.
            _isLoadingGrid = true;

            // Without a saved row the grid stays null and both size boxes are cleared, so the user
            // must pick a size before editing.
            if (null != row)
            {
                UserGridPanel userGridPanel = new UserGridPanel(Int32.Parse(row["ViewTemplateID"].ToString())
                    , Int32.Parse(row["GroupID"].ToString())
                    , Int32.Parse(row["MonitorID"].ToString())
                    , Int32.Parse(row["Width"].ToString())
                    , Int32.Parse(row["Height"].ToString())
                    , (byte[])row["Data"]);

                SetUserGridPanel(userGridPanel);

                _parameter.View.ComboBoxHeight.Text = userGridPanel.GetHeight.ToString();
                _parameter.View.ComboBoxWidth.Text = userGridPanel.GetWidth.ToString();
            }
            else
            {
                _parameter.View.ComboBoxHeight.SelectedIndex = -1;
                _parameter.View.ComboBoxWidth.SelectedIndex = -1;
            }

            _isLoadingGrid = false;
            // Notifies listeners with the ids now placed (empty when nothing was loaded) and
            // refreshes the cell counter.
            _events.OnLoadGridHandler(GetListDevice);
            OutCoutCells();
        }

        /// <summary>
        /// Order matters: the old panels are cleared and disposed while _countWidth and
        /// _countHeight still describe the old array, and only then are the new counts set and the
        /// node size and cells rebuilt from them.
        /// </summary>
        public void SetUserGridPanel(UserGridPanel userGridPanel)
        {
            ClearPanel();
            ClearNodeDevices();
            _selectorGrid.ClearSelection();

            _countWidth = userGridPanel.GetWidth;
            _countHeight = userGridPanel.GetHeight;


            CalculateSizeOne();
            CreateNodeDevices();

            // Each saved entry's Position is read as [row, column], the same order
            // GetUserGridPanel writes. Positions must lie inside the new bounds or the array
            // access throws.
            foreach (UserGridData userGridData in userGridPanel.GetData)
            {
                _parameter.DeviceInGrid[userGridData.Position.X, userGridData.Position.Y].DeviceId = userGridData.DeviceId;
                _parameter.DeviceInGrid[userGridData.Position.X, userGridData.Position.Y].IncludeCells.AddRange(userGridData.IncludeIndexes);
                _parameter.DeviceInGrid[userGridData.Position.X, userGridData.Position.Y].Size = userGridData.Size;
                _parameter.DeviceInGrid[userGridData.Position.X, userGridData.Position.Y].Enable = userGridData.IsVisible;
            }

            // Panels are placed first and devices attached afterwards, so connections go only to
            // panels that exist.
            DrawPanelCameras(true);
            SetAllDevicesInGrid();
        }

        /// <summary>
        /// Serialises every cell, disabled ones included, row by row with Position (row, column),
        /// so SetUserGridPanel can restore merges as well as devices.
        /// </summary>
        public List<UserGridData> GetUserGridPanel()
        {
            List<UserGridData> userGridDataList = new List<UserGridData>();

            for (int i = 0; i < _countHeight; i++)
            {
                for (int j = 0; j < _countWidth; j++)
                {
                    userGridDataList.Add(new UserGridData(new Point(i, j), _parameter.DeviceInGrid[i, j].Size, _parameter.DeviceInGrid[i, j].IncludeCells, _parameter.DeviceInGrid[i, j].Enable, _parameter.DeviceInGrid[i, j].DeviceId));
                }
            }

            return userGridDataList;
        }

        /// <summary>
        /// Describes the layout in percent of the screen: a 1x1 cell is 100 / columns wide and 100
        /// / rows tall. For 3 columns and 2 rows partX is about 33.3 and partY is 50, so an enabled
        /// cell at row 1, column 1 spanning 1 row and 2 columns gives width 66.7, height 50, x 33.3
        /// and y 50.
        /// </summary>
        public ViewTemplate GetViewTemplate(int selectedGroup, int selectedMonitor)
        {
            float width = 100;
            float partX = width / _countWidth;
            float partY = width / _countHeight;

            List<PanelDescription> sectionList = new List<PanelDescription>();
            float yLocation = 0;
            for (int row = 0; row < _countHeight; row++)
            {
                float xLocation = 0;
                for (int col = 0; col < _countWidth; col++)
                {
                    // Only enabled cells become sections, in row-major order; GetListDevicePanel
                    // numbers cells in this same order so its indexes match section positions.
                    if (_parameter.DeviceInGrid[row, col].Enable)
                    {
                        // Size.Y is the column span and Size.X the row span, matching how
                        // DrawPanelCameras sizes panels.
                        sectionList.Add(
                            new PanelDescription(
                                    _parameter.DeviceInGrid[row, col].Size.Y * partX,
                                    _parameter.DeviceInGrid[row, col].Size.X * partY,
                                    xLocation,
                                    yLocation
                                )
                        );
                    }
                    // The offsets advance for every cell, disabled or not, so each section starts
                    // at its own grid position.
                    xLocation += partX;
                }
                yLocation += partY;
            }

            ViewTemplate viewTemplate = new ViewTemplate(_parameter.GetDBPrefixs, GetCountChanel, sectionList.ToArray());

            viewTemplate.IsWide = false;
            Size size = _parameter.GetSelectedMonitorResolution;
            // A width of -1 means no resolution is known for the selected monitor; IsWide then
            // stays false.
            if (-1 != size.Width)
            {
                viewTemplate.IsWide = _parameter.IsWide(size.Width, size.Height);
            }

            return viewTemplate;
        }

        /// <summary>
        /// Reconnects every cell that holds a device id, typically after a saved layout has been
        /// applied.
        /// </summary>
        private void SetAllDevicesInGrid()
        {
            if (null != _parameter.DeviceInGrid)
            {
                for (int i = 0; i < _countHeight; i++)
                {
                    for (int j = 0; j < _countWidth; j++)
                    {
                        if (_parameter.DeviceInGrid[i, j].DeviceId != -1)
                        {
                            SetDeviceInGrid(i, j, _parameter.DeviceInGrid[i, j].DeviceId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// x is the row and y the column. The cell keeps the id only if the pool knows the camera
        /// and Parameters.CheckDevice accepts it; otherwise the id is reset to -1 and false is
        /// returned, so a saved camera that no longer exists leaves an empty cell.
        /// </summary>
        private bool SetDeviceInGrid(int x, int y, int id)
        {
            if (null != _parameter.DeviceInGrid)
            {
                //Берем камеру из пула камер
                IAMCamera camera = _connectionPool.GetDeviceById(id);

                if (null != camera && _parameter.CheckDevice(id))
                {
                    _parameter.DeviceInGrid[x, y].DeviceId = id;
                    _parameter.DeviceInGrid[x, y].DevicePanel.SetDevice(_connectionPool.GetConnectionForCamera(camera));

                    return true;
                }
                else
                {
                    _parameter.DeviceInGrid[x, y].DeviceId = -1;
                }
            }

            return false;
        }

        /// <summary>
        /// Does nothing for an empty cell, so the remove event is raised once per cell that
        /// actually lost a device; RemoveAllHandler can raise it many times.
        /// </summary>
        private void RemoveDeviceFromGrid(int x, int y)
        {
            if (null != _parameter.DeviceInGrid && _parameter.DeviceInGrid[x, y].DeviceId != -1)
            {
                _parameter.DeviceInGrid[x, y].DeviceId = -1;
                _parameter.DeviceInGrid[x, y].DevicePanel.Clear();
                _events.OnRemoveDeviceHandler(GetListDevice);
            }
        }

        /// <summary>
        /// Positions each enabled panel at column * cell width and row * cell height, sized by its
        /// span. Disabled cells, absorbed by a merge, are neither positioned nor added. Layout is
        /// suspended so the panel recalculates once instead of per child.
        /// </summary>
        private void DrawPanelCameras(bool isCreate)
        {
            _parameter.View.RepresentVideoPanelDevices.SuspendLayout();

            for (int i = 0; i < _countHeight; i++)
            {
                for (int j = 0; j < _countWidth; j++)
                {
                    if (_parameter.DeviceInGrid[i, j].Enable)
                    {

                        int w = _widthOneNode * _parameter.DeviceInGrid[i, j].Size.Y,
                            h = _heightOneNode * _parameter.DeviceInGrid[i, j].Size.X;

                        _parameter.DeviceInGrid[i, j].DevicePanel.Location = new Point(_widthOneNode * j, _heightOneNode * i);
                        _parameter.DeviceInGrid[i, j].DevicePanel.Width = w;
                        _parameter.DeviceInGrid[i, j].DevicePanel.Height = h;

                        // Callers clear the panel's controls first and pass true, so every enabled
                        // panel is added exactly once.
                        if (isCreate)
                        {
                            _parameter.View.RepresentVideoPanelDevices.Controls.Add(_parameter.DeviceInGrid[i, j].DevicePanel);
                        }
                    }
                }
            }

            _parameter.View.RepresentVideoPanelDevices.ResumeLayout();
        }

        /// <summary>
        /// Integer division: a panel 800 pixels wide with 3 columns gives 266-pixel cells and
        /// leaves 2 pixels unused. A zero count falls back to the whole panel size instead of
        /// dividing by zero.
        /// </summary>
        private void CalculateSizeOne()
        {
            _widthOneNode = _countWidth != 0
                ? _parameter.View.RepresentVideoPanelDevices.Width / _countWidth
                : _parameter.View.RepresentVideoPanelDevices.Width;

            _heightOneNode = _countHeight != 0
                ? _parameter.View.RepresentVideoPanelDevices.Height / _countHeight
                : _parameter.View.RepresentVideoPanelDevices.Height;
        }

        private void ClearPanel()
        {
            _parameter.View.RepresentVideoPanelDevices.Controls.Clear();
        }

        /// <summary>
        /// Detaches the drag-drop handler and disposes each panel, then drops the array. It loops
        /// with the current counts, so it has to run before those counts are changed.
        /// </summary>
        private void ClearNodeDevices()
        {
            if (null != _parameter.DeviceInGrid)
            {
                for (int i = 0; i < _countHeight; i++)
                {
                    for (int j = 0; j < _countWidth; j++)
                    {
                        _parameter.DeviceInGrid[i, j].DeviceId = -1;
                        _parameter.DeviceInGrid[i, j].DevicePanel.DragDropRowByDevice -= DragDropRowByDeviceLocalHandler;
                        _parameter.DeviceInGrid[i, j].DevicePanel.Dispose();
                    }
                }

                _parameter.DeviceInGrid = null;
            }
        }

        /// <summary>
        /// Allocates the array as [rows, columns]; each cell knows its own (row, column), listens
        /// for device drops and starts enabled as a 1x1 cell.
        /// </summary>
        private void CreateNodeDevices()
        {
            _parameter.DeviceInGrid = new Cell[_countHeight, _countWidth];

            for (int i = 0; i < _countHeight; i++)
            {
                for (int j = 0; j < _countWidth; j++)
                {
                    _parameter.DeviceInGrid[i, j] = new Cell(new Point(i, j));
                    _parameter.DeviceInGrid[i, j].DevicePanel.DragDropRowByDevice += DragDropRowByDeviceLocalHandler;
                    _parameter.DeviceInGrid[i, j].Enable = true;
                }
            }
        }

        /// <summary>
        /// Turns every absorbed cell of a merge back into a hidden, empty 1x1 cell with no
        /// selection and no includes, skipping the cell at ignore, which keeps the merged block.
        /// </summary>
        private void ResetNode(List<Point> indexes, Point ignore)
        {
            for (int i = 0; i < indexes.Count; i++)
            {
                if (!indexes[i].Equals(ignore))
                {
                    _parameter.DeviceInGrid[indexes[i].X, indexes[i].Y].Enable = false;
                    _parameter.DeviceInGrid[indexes[i].X, indexes[i].Y].DeviceId = -1;
                    _parameter.DeviceInGrid[indexes[i].X, indexes[i].Y].Size = new Point(1, 1);
                    _parameter.DeviceInGrid[indexes[i].X, indexes[i].Y].DevicePanel.Width = _widthOneNode;
                    _parameter.DeviceInGrid[indexes[i].X, indexes[i].Y].DevicePanel.Height = _heightOneNode;
                    _parameter.DeviceInGrid[indexes[i].X, indexes[i].Y].DevicePanel.SetSelection(ETypeSelection.Default);
                    _parameter.DeviceInGrid[indexes[i].X, indexes[i].Y].IncludeCells.Clear();
                }
            }
        }

        /// <summary>
        /// Builds a fresh empty grid from the size boxes; it waits until both have text.
        /// Int32.Parse throws on non-numeric text.
        /// </summary>
        private void CreateGrid()
        {
            if (!(_parameter.View.ComboBoxHeight.Text == String.Empty || _parameter.View.ComboBoxWidth.Text == String.Empty))
            {
                int h = Int32.Parse(_parameter.View.ComboBoxHeight.Text);
                int w = Int32.Parse(_parameter.View.ComboBoxWidth.Text);

                // At most 100 cells: 10 x 10 is built, 11 x 10 is silently ignored and the current
                // grid stays.
                if (h * w <= 100)
                {
                    ClearPanel();
                    ClearNodeDevices();
                    _selectorGrid.ClearSelection();

                    _countWidth = w;
                    _countHeight = h;

                    CalculateSizeOne();
                    CreateNodeDevices();
                    DrawPanelCameras(true);

                    _events.OnCreateHandler();
                    OutCoutCells();
                }
            }
        }

        /// <summary>
        /// Used by the drag-drop handler so the same camera cannot be placed in two cells.
        /// </summary>
        public bool IsSetDevice(int idDevice)
        {
            for (int i = 0; i < _countHeight; i++)
            {
                for (int j = 0; j < _countWidth; j++)
                {
                    if (_parameter.DeviceInGrid[i, j].DeviceId == idDevice)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The selector's main node absorbs the selected cells: its include list becomes the
        /// selection, its span comes from the selection, and every other selected cell is hidden
        /// and emptied.
        /// </summary>
        private void CombineGrids()
        {
            if (null != _parameter.DeviceInGrid)
            {
                //Выбранный узел
                Cell mainNode = _selectorGrid.GetMainNode;

                //Очищаем список индексов
                mainNode.IncludeCells.Clear();

                //Устанавливаем новый список
                mainNode.IncludeCells.AddRange(_selectorGrid.GetSelectionList);

                //Устанавливаем новый размер для выбранного узла
                mainNode.Size = _selectorGrid.GetSizeSelectedGrid(mainNode.IncludeCells);

                //Сбрасывает узлы на первоночальные позиции
                ResetNode(mainNode.IncludeCells, mainNode.DevicePanel.PointInGrid);

                //Если наш выбранный узел не является стартовым, то мы меняем основной узел.
                if (!mainNode.DevicePanel.PointInGrid.Equals(_selectorGrid.GetSelectionList[0]))
                {
                    _parameter.DeviceInGrid[_selectorGrid.GetSelectionList[0].X, _selectorGrid.GetSelectionList[0].Y].Replace(mainNode);
                }

                // Disabled cells are only excluded while drawing, so the panel is cleared and
                // rebuilt rather than updated.
                _selectorGrid.ClearSelection();
                ClearPanel();
                DrawPanelCameras(true);
            }
        }

        /// <summary>
        /// Splits a merged cell: every cell in its include list is re-enabled at 1x1 and its panel
        /// resized, then the list is emptied. A cell with no includes is left as it is.
        /// </summary>
        private void SprinkleGrid(int x, int y, bool isClear = true)
        {
            //Проверяем на null
            if (null != _parameter.DeviceInGrid)
            {
                //Проходимся по индексам в обьединеных гридах, выбранного(основного) узла
                for (int i = 0; i < _parameter.DeviceInGrid[x, y].IncludeCells.Count; i++)
                {
                    //Устанавливаем размер 1 на 1
                    _parameter.DeviceInGrid[
                            _parameter.DeviceInGrid[x, y].IncludeCells[i].X,
                            _parameter.DeviceInGrid[x, y].IncludeCells[i].Y
                        ].Enable = true;

                    _parameter.DeviceInGrid[
                            _parameter.DeviceInGrid[x, y].IncludeCells[i].X,
                            _parameter.DeviceInGrid[x, y].IncludeCells[i].Y
                        ].Size = new Point(1, 1);

                    _parameter.DeviceInGrid[
                            _parameter.DeviceInGrid[x, y].IncludeCells[i].X,
                            _parameter.DeviceInGrid[x, y].IncludeCells[i].Y
                        ].DevicePanel.Width = _widthOneNode;

                    _parameter.DeviceInGrid[
                            _parameter.DeviceInGrid[x, y].IncludeCells[i].X,
                            _parameter.DeviceInGrid[x, y].IncludeCells[i].Y
                        ].DevicePanel.Height = _heightOneNode;
                }

                //Очищаем список включенных индексов
                _parameter.DeviceInGrid[x, y].IncludeCells.Clear();

                // Callers that split several cells pass false and clear the selection once at the
                // end, because clearing here would empty the selection list they are iterating.
                if (isClear)
                {
                    _selectorGrid.ClearSelection();
                }
            }
        }

        /// <summary>
        /// Shows the number of enabled cells, red above 36 (the same limit saving enforces) and
        /// green otherwise; with no grid it shows a red 0.
        /// </summary>
        private void OutCoutCells()
        {
            if (null == _parameter.DeviceInGrid)
            {
                _parameter.View.CountCells.ForeColor = Color.Red;
                _parameter.View.CountCells.Text = "0";
                return;
            }

            int countChanel = GetCountChanel;

            if (countChanel > 36)
            {
                _parameter.View.CountCells.ForeColor = Color.Red;
            }
            else
            {
                _parameter.View.CountCells.ForeColor = Color.Green;
            }

            _parameter.View.CountCells.Text = countChanel.ToString();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Counts enabled cells, so a merged block counts once: a 3x3 grid with one 2x2 merge gives
        /// 9 - 3 = 6.
        /// </summary>
        public int GetCountChanel
        {
            get
            {
                int count = 0;

                //Проверяем на null
                if (null != _parameter.DeviceInGrid && _countHeight > 0 && _countWidth > 0)
                {
                    for (int i = 0; i < _countHeight; i++)
                    {
                        for (int j = 0; j < _countWidth; j++)
                        {
                            if (_parameter.DeviceInGrid[i, j].Enable)
                            {
                                count++;
                            }
                        }
                    }
                }

                return count;
            }
        }

        /// <summary>
        /// Device ids currently placed, in row-major order, passed to the load, add and remove
        /// events.
        /// </summary>
        public List<int> GetListDevice
        {
            get
            {
                List<int> ids = new List<int>();

                if (null != _parameter.DeviceInGrid)
                {
                    for (int i = 0; i < _countHeight; i++)
                    {
                        for (int j = 0; j < _countWidth; j++)
                        {
                            if (_parameter.DeviceInGrid[i, j].DeviceId != -1)
                            {
                                ids.Add(_parameter.DeviceInGrid[i, j].DeviceId);
                            }
                        }
                    }
                }

                return ids;
            }
        }

        /// <summary>
        /// Pairs each placed device (X = device id) with its section index (Y). The index counts
        /// every enabled cell, occupied or not, so on a 2x2 grid with devices only in the second
        /// and fourth cells it gives (id, 1) and (id, 3).
        /// </summary>
        public List<Point> GetListDevicePanel
        {
            get
            {
                List<Point> points = new List<Point>();
                int index = 0;

                for (int i = 0; i < _countHeight; i++)
                {
                    for (int j = 0; j < _countWidth; j++)
                    {
                        if (_parameter.DeviceInGrid[i, j].Enable)
                        {
                            if (_parameter.DeviceInGrid[i, j].DeviceId != -1)
                            {
                                points.Add(new Point(_parameter.DeviceInGrid[i, j].DeviceId, index));
                            }

                            index++;
                        }
                    }
                }

                return points;
            }
        }

        #endregion

        #region Local Handlers

        /// <summary>
        /// Both size boxes call CreateGrid, which needs both values, so picking only one size
        /// leaves the grid unchanged.
        /// </summary>
        private void ComboBoxHeightSelectedIndexChangedHandler(object sender, EventArgs e)
        {
            if (!_isLoadingGrid)
            {
                CreateGrid();
            }
        }

        private void ComboBoxWidthSelectedIndexChangedHandler(object sender, EventArgs e)
        {
            if (!_isLoadingGrid)
            {
                CreateGrid();
            }
        }

        /// <summary>
        /// Splits every selected cell, then clears the selection once and redraws.
        /// </summary>
        private void ButtonSprinkleGridHandler(object sender, EventArgs e)
        {
            if (null != _parameter.DeviceInGrid)
            {
                for (int i = 0; i < _selectorGrid.GetSelectionList.Count; i++)
                {
                    SprinkleGrid(_selectorGrid.GetSelectionList[i].X, _selectorGrid.GetSelectionList[i].Y, false);
                }

                _selectorGrid.ClearSelection();
                ClearPanel();
                DrawPanelCameras(true);
                OutCoutCells();
            }
        }

        /// <summary>
        /// Acts on the first selected cell only, then asks the selector to recheck its status for
        /// the selection.
        /// </summary>
        private void ContextMenuStripVideoPanelRemoveDeviceHandler(object sender, EventArgs e)
        {
            if (null != _parameter.DeviceInGrid && _selectorGrid.GetSelectionList.Count > 0)
            {
                RemoveDeviceFromGrid(_selectorGrid.GetSelectionList[0].X, _selectorGrid.GetSelectionList[0].Y);
                _selectorGrid.SetValidateStatus(_selectorGrid.GetSelectionList);
            }
        }

        private void ContextMenuStripVideoPanelSprinkleHandler(object sender, EventArgs e)
        {
            if (null != _parameter.DeviceInGrid && _selectorGrid.GetSelectionList.Count > 0)
            {
                SprinkleGrid(_selectorGrid.GetSelectionList[0].X, _selectorGrid.GetSelectionList[0].Y);
                ClearPanel();
                DrawPanelCameras(true);
                OutCoutCells();
            }
        }

        /// <summary>
        /// CheckValidation must accept the current selection before a merge is done; the menu item
        /// and the merge button share this behaviour.
        /// </summary>
        private void ContextMenuStripVideoPanelMergeHandler(object sender, EventArgs e)
        {
            if (null != _parameter.DeviceInGrid && _selectorGrid.CheckValidation)
            {
                CombineGrids();
                OutCoutCells();
            }
        }

        /// <summary>
        /// Splits every cell; cells with no includes are unaffected, so this turns the whole grid
        /// back into 1x1 cells.
        /// </summary>
        private void ButtonSprinkleAllHandler(object sender, EventArgs e)
        {
            //Проверяем на null
            if (null != _parameter.DeviceInGrid)
            {
                for (int i = 0; i < _countHeight; i++)
                {
                    for (int j = 0; j < _countWidth; j++)
                    {
                        SprinkleGrid(i, j, false);
                    }
                }

                _selectorGrid.ClearSelection();
                ClearPanel();
                DrawPanelCameras(true);
                OutCoutCells();
            }
        }

        /// <summary>
        /// Empties every cell but keeps the grid shape and merges.
        /// </summary>
        private void RemoveAllHandler(object sender, EventArgs e)
        {
            if (null != _parameter.DeviceInGrid)
            {
                for (int i = 0; i < _countHeight; i++)
                {
                    for (int j = 0; j < _countWidth; j++)
                    {
                        RemoveDeviceFromGrid(i, j);
                    }
                }

                _selectorGrid.ClearSelection();
            }
        }

        /// <summary>
        /// Ignores re-selecting the same index. A real change discards the current grid and loads
        /// the one saved for the new group and current monitor.
        /// </summary>
        public void ComboBoxGroupSelectedIndexChangedHandler(object sender, EventArgs e)
        {
            if (_selectedIndexGroup != _parameter.View.ComboBoxGroup.SelectedIndex)
            {
                _selectedIndexGroup = _parameter.View.ComboBoxGroup.SelectedIndex;

                ClearPanel();
                ClearNodeDevices();
                _selectorGrid.ClearSelection();

                //Изменим значение IdGroup (Выбранная группа)
                _parameter.IdGroup = _parameter.Groups[_parameter.View.ComboBoxGroup.SelectedIndex].Disposition.ID;

                UpdateDevices();
                LoadGrid();
            }
        }

        /// <summary>
        /// Switching monitors reshapes the panel to the monitor's aspect ratio before LoadGrid, so
        /// the cell sizes are computed from the new height.
        /// </summary>
        private void ComboBoxMonitorsSelectedIndexChangedHandler(object sender, EventArgs e)
        {
            if (_selectedIndexMonitor != _parameter.View.ComboBoxMonitors.SelectedIndex)
            {
                _selectedIndexMonitor = _parameter.View.ComboBoxMonitors.SelectedIndex;

                ClearPanel();
                ClearNodeDevices();
                _selectorGrid.ClearSelection();

                _parameter.IdMonitor = _parameter.Monitors[_parameter.View.ComboBoxMonitors.SelectedIndex].MonitorId;
                Size size = _parameter.GetSelectedMonitorResolution;

                if (-1 != size.Width)
                {
                    float aspectRatio = _parameter.GetAspectRatio(size.Width, size.Height);
                    // Scales from the height the panel had at startup and recenters it vertically.
                    // If GetAspectRatio returned 2 and that height was 600, the panel becomes 300
                    // tall at Y = 300 - 150 = 150.
                    _parameter.View.RepresentVideoPanelDevices.Height = (int)(Math.Round(_representVideoPanelDevicesHeight / aspectRatio));
                    _parameter.View.RepresentVideoPanelDevices.Location = new Point(
                        _parameter.View.RepresentVideoPanelDevices.Location.X,
                        (_representVideoPanelDevicesHeight / 2) - (_parameter.View.RepresentVideoPanelDevices.Height / 2)
                        );
                }

                UpdateDevices();
                LoadGrid();
            }
        }

        /// <summary>
        /// Raised by a cell panel when a device row is dropped on it; point is that cell's (row,
        /// column).
        /// </summary>
        private void DragDropRowByDeviceLocalHandler(Point point, DataGridViewRow row)
        {
            //Проверяем ряд на на присутсвие, ведь мы могли его удалить, а
            //потом выбросить обратно в список устройств.
            if (row.Index >= 0 && _parameter.View.DataGridViewDevices.Rows.Count > row.Index)
            {
                int id = Int32.Parse(row.Cells[0].Value.ToString());

                // A drop is only accepted on an empty cell and for a camera not already in the
                // grid; the add event fires only when the device was actually set.
                if (_parameter.DeviceInGrid[point.X, point.Y].DeviceId == -1 && !IsSetDevice(id))
                {
                    if (SetDeviceInGrid(point.X, point.Y, id))
                    {
                        _events.OnAddDeviceHandler(GetListDevice);
                    }
                }

                _selectorGrid.SetValidateStatus(_selectorGrid.GetSelectionList);
            }
        }

        private void CombineGridsHandler(object sender, EventArgs e)
        {
            if (null != _parameter.DeviceInGrid && _selectorGrid.CheckValidation)
            {
                CombineGrids();
                OutCoutCells();
            }
        }

        /// <summary>
        /// Checks run in this order and the first failure shows a warning and stops: more than 36
        /// enabled cells, no group, no monitor, no grid. Only then is the layout passed to History.
        /// </summary>
        private void CreateGridHandler(object sender, EventArgs e)
        {
            //Проверяем на количество допустимых камер
            if (GetCountChanel > 36)
            {
                System.Windows.Forms.MessageBox.Show(String.Format(MainAppMessages.MaxChanel, 36) + "\n" + MainAppMessages.ReduceChanel, MainAppMessages.Attention + "!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            //Проверяем на группу
            if (_parameter.IdGroup == -1)
            {
                System.Windows.Forms.MessageBox.Show(MainAppMessages.NoGroupSelected, MainAppMessages.Attention + "!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            //Проверяем на монитор
            if (_parameter.IdMonitor == -1)
            {
                System.Windows.Forms.MessageBox.Show(MainAppMessages.NoMonitorSelected, MainAppMessages.Attention + "!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            //Проверяем на создание
            if (null == _parameter.DeviceInGrid)
            {
                System.Windows.Forms.MessageBox.Show(MainAppMessages.ViewNotBuilt, MainAppMessages.Attention + "!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The template, the device-to-section pairs and the cell data are all built from the
            // same grid state at this moment.
            _history.Create(
                GetViewTemplate(_parameter.IdGroup, _parameter.IdMonitor),
                GetListDevicePanel,
                GetUserGridPanel(),
                _countWidth,
                _countHeight
                );

            System.Windows.Forms.MessageBox.Show(MainAppMessages.UserViewOk, MainAppMessages.Info, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Releases the data views, detaches every handler attached in the constructor, restarts
        /// video on the view lists and activates History. ClearNodeDevices runs last, while the
        /// counts and array still match, and disposes the cell panels.
        /// </summary>
        private void FormMainClosingHandler(object sender, FormClosingEventArgs e)
        {
            _groupsView.Dispose();
            _cameraGroupView.Dispose();
            _monitorsView.Dispose();
            _cameraMonitorView.Dispose();
            _groupsView = null;
            _cameraGroupView = null;
            _monitorsView = null;

            _parameter.View.FormMain.FormClosing -= FormMainClosingHandler;
            _parameter.View.ButtonCombineGrid.Click -= CombineGridsHandler;
            _parameter.View.ButtonSprinkleGrid.Click -= ButtonSprinkleGridHandler;
            _parameter.View.ButtonSprinkleAll.Click -= ButtonSprinkleAllHandler;
            _parameter.View.ButtonRemoveAllDeviceInGrid.Click -= RemoveAllHandler;
            _parameter.View.ButtonSaveGrid.Click -= CreateGridHandler;

            _parameter.View.ComboBoxMonitors.SelectedIndexChanged -= ComboBoxMonitorsSelectedIndexChangedHandler;
            _parameter.View.ComboBoxGroup.SelectedIndexChanged -= ComboBoxGroupSelectedIndexChangedHandler;

            _parameter.View.ContextMenuStripVideoPanel.Items[0].Click -= ContextMenuStripVideoPanelMergeHandler;
            _parameter.View.ContextMenuStripVideoPanel.Items[1].Click -= ContextMenuStripVideoPanelSprinkleHandler;
            _parameter.View.ContextMenuStripVideoPanel.Items[2].Click -= ContextMenuStripVideoPanelRemoveDeviceHandler;

            _parameter.View.ComboBoxWidth.SelectedIndexChanged -= ComboBoxWidthSelectedIndexChangedHandler;
            _parameter.View.ComboBoxHeight.SelectedIndexChanged -= ComboBoxHeightSelectedIndexChangedHandler;

            //Запускаем трансляции ViewList
            SetStatusAllViewList(true);

            _history.Activate();
            ClearNodeDevices();
        }

        #endregion
    }
}
