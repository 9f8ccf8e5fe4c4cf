/*
 * Keeps the whole display configuration in one in-memory DataSet: monitors, view templates,
 * monitor views, camera-to-panel, camera-to-monitor and camera-to-group links, groups, signal
 * actions and user grids. It loads that DataSet from a settings database file and writes it back.
 * LoadSettings runs a fixed chain: CheckDB creates or checks the tables, LoadDataFromDB copies
 * them into memory, the camera pool's table is attached, InitRelations adds relations and
 * constraints, ParseLoadedData builds Monitor objects, and missing groups and camera links are
 * then filled in. Later edits go through table helper methods that lock the affected DataTable,
 * and SyncData writes pending row states back one table per transaction. Events raised by the
 * monitors are passed on as this manager's own events, and camera profile switching runs on
 * background tasks.
 */
using System;
using System.Data;
using Peldatro.Camera;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Peldatro.AudioVideoFormats;
using Peldatro.WaveWrapper;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.ViewManager
{
    /// <summary>
    /// Класс менджер вигдетов
    /// </summary>
    public class ViewManager
    {
        /// <summary>
        /// Keys into viewManagerSettings.Tables. They must match the table names that CheckDB
        /// creates and LoadDataFromDB assigns, because a lookup with any other spelling returns
        /// null instead of throwing.
        /// </summary>
        private const string CameraGroup = "CameraGroup";
        private const string CameraMonitor = "CameraMonitor";

        /// <summary>
        /// The single shared manager, created when the type is first used. The constructor is
        /// private, so every caller reaches the same object through this field. Some methods write
        /// instance.dbMan or instance.settingsPath instead of this; with one object these refer to
        /// the same fields.
        /// </summary>
        public static ViewManager instance = new ViewManager();

        /// <summary>
        /// Set by SetCurrentGroup when any monitor shows a template whose name starts with "UG".
        /// SetCameraMonitorSettings reads it, runs CheckUGTemplate once and clears it, so the check
        /// runs only after a group switch.
        /// </summary>
        private bool checkUserGrid;
        /// <summary>
        /// Shared logger for the class. The debug calls below test IsDebugEnabled first, so their
        /// message formatting is skipped when debug output is off.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(ViewManager));
        /// <summary>
        /// Default settings file under the application start folder. LoadSettings and SaveSettings
        /// overwrite it when given a non-empty path, and the new path stays in effect for every
        /// later CheckDB, SyncData and group initialisation.
        /// </summary>
        private string settingsPath = Application.StartupPath + "\\DB\\Settings.FDB";
        /// <summary>
        /// Cached position of the "Camera" table in viewManagerSettings.Tables. It is -1 until
        /// GetCameraSettings first finds the table by name, and it is never reset after that. The
        /// table order must therefore not change after that first lookup.
        /// </summary>
        private int cameraTableIndex = -1;
        /// <summary>
        /// Exposes the file path in use to the same assembly. ChangeCurrentProfile passes it to the
        /// connection pool so a switched profile is stored in the same file that SyncData writes.
        /// </summary>
        internal string SettingsPath
        {
            get { return settingsPath; }
        }

        /// <summary>
        /// One database helper for all file access. Each method that uses it connects to the path
        /// on entry and disconnects in a finally block, so no connection stays open between public
        /// calls.
        /// </summary>
        DBManager.DBManager dbMan;
        /// <summary>
        /// Monitors in the order they were added. Several members treat a position in this list as
        /// meaningful: MainWindow uses index 0, the resolution methods index it by monitor ID, and
        /// GetPreviousGroupId compares an ID with Count - 1.
        /// </summary>
        List<Monitor> monitorList;
        /// <summary>
        /// Получить список мониторов
        /// </summary>
        public List<Monitor> GetMonitorList
        {
            // Returns the live list, not a copy. A caller that adds or removes entries changes the
            // manager's own state.
            get { return monitorList; }
        }
        /// <summary>
        /// Получить количество мониторов
        /// </summary>
        public int MonitorListCount
        {
            get
            {
                // The constructor is the only place shown that assigns monitorList, so this branch
                // guards only against use before construction finishes.
                if (monitorList == null)
                {
                    return 0;
                }

                return monitorList.Count;
            }
        }

        /// <summary>
        /// Holds every settings table. It stays null until LoadDataFromDB creates it, so nearly
        /// every member below needs LoadSettings to have run first. It also owns the camera table
        /// lent by the connection pool.
        /// </summary>
        DataSet viewManagerSettings;
        /// <summary>
        /// The last selected camera that no SelectedCameraChanged handler cancelled.
        /// Monitor_SelectedCameraChanged compares incoming cameras against this value, not against
        /// the monitor's own previous camera.
        /// </summary>
        IAMCamera oldCam;

        /// <summary>
        /// Выбранная камера
        /// </summary>
        public IAMCamera SelectedCamera
        {
            get
            {
                // Scans monitors in list order and returns the first one with a selection. For
                // example, if monitor 0 has none and monitor 1 has camera A, the result is A. With
                // no selection anywhere the result is null.
                foreach (var m in this.monitorList)
                {
                    if (m.SelectedCamera != null)
                        return m.SelectedCamera;
                }

                return null;
            }
        }

        public bool EnableDataConstraint 
        {
            // Switches constraint checking for the whole DataSet, including the unique and
            // foreign-key constraints added in InitRelations. Setting it back to true validates
            // all current rows and throws ConstraintException if any rows break a constraint.
            get { return viewManagerSettings.EnforceConstraints; }
            set { viewManagerSettings.EnforceConstraints = value; }
        }

        /// <summary>
        /// Главное окночк для показа сообщений
        /// </summary>
        public Form MainWindow
        {
            get
            {
                // The null-conditional comparison is false both for a null list and for an empty
                // list, so both cases give null.
                if (!(monitorList?.Count > 0))
                    return null;

                return monitorList[0].MonitorForm;
            }
        }

        /// <summary>
        /// Выбранное устройство для рендера на главном мониторе
        /// </summary>
        public AudioDeviceInfo AudioRenderDevice { get; private set; }

        /// <summary>
        /// Возникает при изменени списка мониторов одного из мониторов
        /// </summary>
        public event CurViewListChangedHandler CurViewListChanged
        {
            // Removing the handler before adding it means subscribing the same delegate twice
            // still leaves one copy. Synchronized on these instance accessors locks the manager
            // object itself, the same lock that UpdateCurrentProfilesAsync takes.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                curViewListChanged -= value;
                curViewListChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                curViewListChanged -= value;
            }
        }
        /// <summary>
        /// Backing delegate for CurViewListChanged. It is invoked only from OnCurViewListChanged,
        /// which runs when any monitor reports a new view list.
        /// </summary>
        private CurViewListChangedHandler curViewListChanged;

        /// <summary>
        /// Возникает при создании монитора
        /// </summary>
        public event MonitorCreatedHandler MonitorCreated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Same once-only subscription as the other events.
                monitorCreated = (MonitorCreatedHandler)Delegate.Remove(monitorCreated, value);
                monitorCreated = (MonitorCreatedHandler)Delegate.Combine(monitorCreated, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                monitorCreated = (MonitorCreatedHandler)Delegate.Remove(monitorCreated, value);
            }
        }
        /// <summary>
        /// Backing delegate for MonitorCreated. AddMonitor invokes it before the new monitor is put
        /// into monitorList.
        /// </summary>
        private MonitorCreatedHandler monitorCreated;

        /// <summary>
        /// Возникает при изменении выбранной камеры
        /// </summary>
        public event SelectedCameraChangedHandler SelectedCameraChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                selectedCameraChanged -= value;
                selectedCameraChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                selectedCameraChanged -= value;
            }
        }
        /// <summary>
        /// Backing delegate for SelectedCameraChanged. Handlers receive a CancelEventArgs, and
        /// setting Cancel stops oldCam from being updated.
        /// </summary>
        private SelectedCameraChangedHandler selectedCameraChanged;

        /// <summary>
        /// Raised from SetCameraMonitorSettings with the old and new lists of displayed
        /// connections, and only when the two lists hold different connections.
        /// </summary>
        public event DisplayedConnectionListChangedHandler DisplayedConnectionListChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                displayedConnectionListChanged -= value;
                displayedConnectionListChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                displayedConnectionListChanged -= value;
            }
        }
        private DisplayedConnectionListChangedHandler displayedConnectionListChanged;

        /// <summary>
        /// Raised after Dispose, once every monitor in monitorList reports IsDisposed.
        /// </summary>
        public event DisposeEventHandler Disposed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                disposed -= value;
                disposed += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                disposed -= value;
            }
        }
        /// <summary>
        /// Backing delegate for Disposed, invoked by OnDisposed.
        /// </summary>
        private DisposeEventHandler disposed;

        /// <summary>
        /// Конструктор
        /// </summary>
        private ViewManager()
        {
            // The monitor list and the database helper are created before subscribing to
            // AppSettingsChanged, because the handler walks monitorList as soon as the event
            // fires.
            monitorList = new List<Monitor>();
            dbMan = new DBManager.DBManager();
            VideoSource.AppEvents.AppSettingsChanged += AppEvents_AppSettingsChanged;
            
        }

        /// <summary>
        /// Загрузить менеджер виджетов из кофигурационного файла
        /// </summary>
        /// <param name="DBPath">DBPath</param>
        public void LoadSettings(string DBPath)
        {
            // Если передан файл, то работаем с ним, если нет - работаем с файлом по умолчанию
            if (DBPath != "")
            {
                // An empty string keeps the current path. A null argument is not equal to "" and
                // is stored as the path, so the CheckDB call below then fails inside the try
                // block.
                settingsPath = DBPath;
            }

            // Every failure in the chain below is wrapped in ViewManagerLoadException and
            // published, not thrown. The caller returns normally even when loading stopped
            // partway, and viewManagerSettings may then hold only some of the tables.
            try
            {
                CheckDB(settingsPath);
                // Passed by ref so LoadDataFromDB can create the DataSet when it is still null. On
                // a second call the existing DataSet is reused, and adding a table whose name is
                // already present throws DuplicateNameException. That failure is then published by
                // the outer catch.
                LoadDataFromDB(settingsPath, ref viewManagerSettings);
                // The pool's camera table is attached as it is, not copied, so edits made through
                // this DataSet and through the pool touch the same rows. It must be present before
                // InitRelations, whose relations and constraints name the "Camera" table.
                viewManagerSettings.Tables.Add(CamManager.CamConnectionPool.instance.CameraListData);

                // InitRelations needs every table loaded, because it refers to them by name. It
                // can delete signal-action and camera-group rows that point to unknown cameras
                // before their constraints are added.
                InitRelations();

                // Monitors are built from the loaded tables only after the constraints are in
                // place. CheckGroupsInitializing then needs the CameraMonitor and
                // CameraMonitorView rows that are already loaded.
                ParseLoadedData(viewManagerSettings);
                CheckGroupsInitializing();

                // A failure while restoring camera links is published on its own, so the rest of
                // the load still counts as done. ThreadAbortException is passed on so an aborting
                // thread is not held up here.
                try
                {
                    RestoreLostCameraRelations();
                }
                catch (System.Threading.ThreadAbortException) { throw; }
                catch (Exception ex) { ExceptionManager.Publish(ex, null); }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new ViewManagerLoadException(ex), null);
            }
        }

        /// <summary>
        /// Сохранить настройки в файл
        /// </summary>
        /// <param name="DBPath">путь к файлу с настройкми</param>
        public void SaveSettings(string DBPath)
        {
            // Если передан файл, то работаем с ним, если нет - работаем с файлом по умолчанию
            if (DBPath != "")
            {
                settingsPath = DBPath;
            }

            // CheckDB runs again before saving, so a settings file that is missing or incomplete
            // gets its tables before any rows are written.
            try
            {
                CheckDB(settingsPath);

                // Each monitor saves its own state first, so anything it writes into the shared
                // tables is already pending when SyncData sends all tables to the file.
                foreach (Monitor m in monitorList)
                {
                    m.SaveSettings();
                }

                SyncData();
            }
            catch (Exception ex)
            {
                // SyncData already wraps its failures in UpdateDBDataException, so those are
                // published unchanged. Any other failure, such as a structure error from CheckDB
                // or an error from a monitor, is wrapped with the path. Nothing is rethrown to the
                // caller.
                if (ex.GetType() != typeof(UpdateDBDataException))
                    ExceptionManager.Publish(new UpdateDBDataException(settingsPath, ex),
                        null);
                else
                    ExceptionManager.Publish(ex, null);
            }
        }

        /// <summary>
        /// Проверить, существует ли файл базы, если да, то проверить его структуру и создать таблицы.
        /// Если нет создать файл, затем создать таблицы в нем. 
        /// </summary>
        /// <param name="path">путь к файлу базы данных</param>
        private void CheckDB(string path)
        {
            // One connection serves all the table checks below and is closed in the finally block,
            // whether the checks pass or fail.
            try
            {
                // CreateDB is called unconditionally before Connect. Deciding what to do with an
                // existing file is left to DBManager.
                DBManager.DBManager.CreateDB(path, "", "");
                dbMan.Connect(path, "");

                try
                {
                    // Each table check has its own catch, so the exception names the table that
                    // failed. The column strings are also the exact text that CheckTable searches
                    // when it adds primary keys, so "MonitorViewListID Integer" and
                    // "ViewTemplateID Integer" must keep that spelling and case.
                    CheckTable("UserGrid", "ViewTemplateID INTEGER, GroupID INTEGER, MonitorID Integer, Width INTEGER, Height INTEGER, Data Blob");
                }
                catch (Exception e)
                {
                    throw new CheckDataBaseStructException(path, "UserGrid", e);
                }

                try
                {
                    CheckTable("Monitor", "MonitorID Integer, Resolution Varchar(30), Visible SMALLINT");
                }
                catch (Exception e)
                {
                    throw new CheckDataBaseStructException(path, "Monitor", e);
                }

                try
                {
                    // MonitorView and ViewTemplate are the only two tables for which CheckTable
                    // creates a generator and a primary key. SyncData inserts rows into them
                    // through those generators.
                    CheckTable("MonitorView",
                        "MonitorViewListID Integer, MonitorViewName Varchar(255),ViewTemplateID Integer,MonitorID Integer");
                }
                catch (Exception e)
                {
                    throw new CheckDataBaseStructException(path, "MonitorView", e);
                }

                try
                {
                    CheckTable("CameraMonitorView", "MonitorViewListID Integer,CameraID Integer,PanelNum Integer, GroupID Integer");
                }
                catch (Exception e)
                {
                    throw new CheckDataBaseStructException(path, "CameraMonitorView", e);
                }

                try
                {
                    CheckTable("ViewTemplate",
                        "ViewTemplateID Integer, ViewTemplateName Varchar(255), ViewNum Integer,IsWide smallint, ViewData Blob");
                }
                catch (Exception e)
                {
                    throw new CheckDataBaseStructException(path, "ViewTemplate", e);

                }

                try
                {
                    CheckTable("CameraMonitor", "MonitorID Integer, CameraID Integer, GroupID Integer");
                }
                catch (Exception e)
                {
                    throw new CheckDataBaseStructException(path, "CameraMonitor", e);

                }

                try
                {
                    // CameraSignalAction and CameraSignalAction2 use the same column list. In
                    // SyncData both are written with the same three-column key of CameraID,
                    // CameraSignalType and SignalActionType.
                    CheckTable("CameraSignalAction",
                        "CameraID Integer, CameraSignalType Varchar(100),SignalActionType Varchar(100), Parameters Blob, PlaySoundDuration Integer");
                }
                catch (Exception e)
                {
                    throw new CheckDataBaseStructException(path, "CameraSignalAction", e);

                }

                try
                {
                    CheckTable("CameraSignalAction2",
                        "CameraID Integer, CameraSignalType Varchar(100),SignalActionType Varchar(100), Parameters Blob, PlaySoundDuration Integer");
                }
                catch (Exception e)
                {
                    throw new CheckDataBaseStructException(path, "CameraSignalAction2", e);

                }

                try
                {
                    CheckTable("Groups", "GroupID INTEGER, GroupName VARCHAR(100),IsSelected SMALLINT");
                }
                catch (Exception e)
                {
                    throw new CheckDataBaseStructException(path, "Groups", e);
                }

                try
                {
                    CheckTable("CameraGroup", "GroupID INTEGER, CameraID INTEGER");
                }
                catch (Exception e)
                {
                    throw new CheckDataBaseStructException(path, "CameraGroup", e);

                }
            }
            catch (Exception ex)
            {
                // A structure exception from one of the per-table blocks is rethrown as it is.
                // Anything else, for example a failure in CreateDB or Connect, is wrapped without
                // a table name.
                if (ex is CheckDataBaseStructException)
                {
                    throw ex;
                }

                throw new CheckDataBaseStructException(path, ex);

            }
            finally
            {
                // Runs on both success and failure, so the connection opened above is always
                // released.
                dbMan.Disconnect();
            }
        }

        /// <summary>
        /// Проверить, существует ли таблица, если нет, то создать ее
        /// </summary>
        /// <param name="TableName">имя таблицы</param>
        /// <param name="TableFields">имена полей в таблице</param>
        private void CheckTable(string TableName, string TableFields)
        {
            // The column list is edited only when a table is created. An existing table is checked
            // against the unedited TableFields.
            string query = TableFields;
            if (!dbMan.ExistsTable(TableName))
            {
                // For MonitorView and ViewTemplate, a generator (Firebird sequence syntax) is
                // created and set to 0, and the ID column becomes NOT NULL PRIMARY KEY. SyncData
                // relies on the generator names GEN_MonitorView and GEN_ViewTemplate when it
                // inserts rows into these tables.
                switch (TableName)
                {
                    case "MonitorView":
                        dbMan.TransactBegin();
                        // Throughout this class, a result of 0 from QuerryExecuteVoid is treated
                        // as success. The generator transaction is committed only when both
                        // statements return 0.
                        if (dbMan.QuerryExecuteVoid("CREATE GENERATOR GEN_MonitorView", null) == 0)
                            if (dbMan.QuerryExecuteVoid("SET GENERATOR GEN_MonitorView TO 0", null) == 0)
                                dbMan.TransactCommit();
                        // Worked example: "MonitorViewListID Integer, MonitorViewName
                        // Varchar(255),..." becomes "MonitorViewListID INTEGER NOT NULL PRIMARY
                        // KEY, MonitorViewName Varchar(255),...". Replace is case-sensitive, so
                        // the pattern must match CheckDB's text exactly.
                        query = query.Replace("MonitorViewListID Integer",
                            "MonitorViewListID INTEGER NOT NULL PRIMARY KEY");
                        break;
                    case "ViewTemplate":
                        dbMan.TransactBegin();
                        if (dbMan.QuerryExecuteVoid("CREATE GENERATOR GEN_ViewTemplate", null) == 0)
                            if (dbMan.QuerryExecuteVoid("SET GENERATOR GEN_ViewTemplate TO 0", null) == 0)
                                dbMan.TransactCommit();
                        query = query.Replace("ViewTemplateID Integer", "ViewTemplateID INTEGER NOT NULL PRIMARY KEY");
                        break;
                }
                dbMan.TransactBegin();
                // The DDL is built by joining strings. Only the constant table names and column
                // lists from CheckDB reach this point.
                if (dbMan.QuerryExecuteVoid("create table " + TableName + " (" + query + ")", null) == 0)
                    dbMan.TransactCommit();
            }
            else
            {
                // For an existing table, DBManager compares the file's structure with the full
                // column list; any failure surfaces through CheckDB's per-table catch.
                dbMan.CheckTableStructure(TableName, TableFields);
            }
        }

        /// <summary>
        /// Проверяет количество групп. Если групп нет, то создает группу "Group1" и 
        /// заполняет ее данные по умлочанию
        /// </summary>
        private void CheckGroupsInitializing()
        {
            // A DataView uses CurrentRows by default, so groups marked Deleted but not yet synced
            // are not counted. A table with only deleted groups therefore also gets a new default
            // group.
            DataTable table = viewManagerSettings.Tables["Groups"];
            DataView dv = new DataView(table);

            if (dv.Count == 0)
            {
                DataTable tableCameraMonitor = viewManagerSettings.Tables["CameraMonitor"];
                DataTable tableCameraGroup = viewManagerSettings.Tables["CameraGroup"];
                DataTable tableCamera = GetCameraSettings();
                DataTable tableCameraMonitorView = viewManagerSettings.Tables["CameraMonitorView"];

                // The Groups row is added before any GroupID is rewritten. CameraMonitor,
                // CameraMonitorView and CameraGroup have foreign keys to Groups.GroupID, so the
                // new ID has to exist as a parent first.
                int newID = GenerateNewGroupID();
                DataRow newRow = table.NewRow();
                newRow["GroupID"] = newID;
                newRow["GroupName"] = "Group1";
                // IsSelected = 1 makes the new group the current one for GetCurrentGroupID and
                // GetCurrentGroupName.
                newRow["IsSelected"] = 1;

                table.Rows.Add(newRow);

                // Existing CameraMonitor and CameraMonitorView rows are moved into the new group
                // and written straight to the file row by row. AcceptChanges afterwards keeps
                // SyncData from writing them again as Modified. The new Groups and CameraGroup
                // rows stay Added and go out in the SyncData call at the end.
                try
                {
                    instance.dbMan.Connect(instance.settingsPath, "");

                    for (int i = 0; i < tableCameraMonitor.Rows.Count; i++)
                    {
                        tableCameraMonitor.Rows[i]["GroupID"] = newID;

                        // Key column names for UpdateFromRow. GroupID is left out both here and in
                        // the WHERE text, so each row is matched by the columns this loop does not
                        // change. For example, a row with MonitorID 0 and CameraID 7 gives
                        // "MonitorID=0 and CameraID=7".
                        List<string> PKRows = new List<string>();
                        PKRows.Add(viewManagerSettings.Tables["CameraMonitor"].Columns["MonitorID"].ColumnName);
                        PKRows.Add(viewManagerSettings.Tables["CameraMonitor"].Columns["CameraID"]
                            .ColumnName);

                        dbMan.UpdateFromRow("CameraMonitor", tableCameraMonitor.Rows[i],
                            "MonitorID=" + Convert.ToString(tableCameraMonitor.Rows[i]["MonitorID"]) +
                            " and CameraID=" + Convert.ToString(tableCameraMonitor.Rows[i]["CameraID"]), PKRows);
                    }

                    tableCameraMonitor.AcceptChanges();

                    for (int i = 0; i < tableCameraMonitorView.Rows.Count; i++)
                    {
                        tableCameraMonitorView.Rows[i]["GroupID"] = newID;

                        // CameraMonitorView rows are matched by MonitorViewListID and PanelNum,
                        // again leaving out the GroupID that is being rewritten.
                        List<string> PKRows = new List<string>();
                        PKRows.Add(viewManagerSettings.Tables["CameraMonitorView"].Columns["MonitorViewListID"].ColumnName);

                        PKRows.Add(viewManagerSettings.Tables["CameraMonitorView"].Columns["PanelNum"]
                            .ColumnName);

                        dbMan.UpdateFromRow("CameraMonitorView", tableCameraMonitorView.Rows[i],
                            "MonitorViewListID=" + Convert.ToString(tableCameraMonitorView.Rows[i]["MonitorViewListID"]) +
                            " and PanelNum=" + Convert.ToString(tableCameraMonitorView.Rows[i]["PanelNum"]), PKRows);
                    }

                    tableCameraMonitorView.AcceptChanges();
                }
                finally
                {
                    instance.dbMan.Disconnect();
                }

                // The camera table is locked while it is read, as the other readers of it in this
                // class do. Rows.Add fills columns by position, which matches CheckDB's order of
                // GroupID then CameraID, so every camera joins the new group.
                lock (tableCamera)
                {
                    for (int i = 0; i < tableCamera.Rows.Count; i++)
                    {
                        tableCameraGroup.Rows.Add(newID, tableCamera.Rows[i]["CameraID"]);
                    }
                }

                // Writes the new group, the CameraGroup rows and any other pending changes. On
                // failure this throws UpdateDBDataException, which LoadSettings then publishes as
                // a load failure.
                SyncData();
            }
        }

        /// <summary>
        /// Находит камеры без связи в таблице CameraMonitor и в таблице CameraGroup и добавляет для них новые строки 
        /// в таблицы CameraMonitor и CameraGroup в рамках группы, в которой данная камера осуществялет воспроизведение последний раз 
        /// </summary>
        private void RestoreLostCameraRelations()
        {
            try
            {
                // For every camera with a numeric ID, a missing link is added. A camera with no
                // CameraGroup row gets one in the current group, and a camera with no
                // CameraMonitor row gets one on the current monitor. For example, with camera 7
                // unlinked, current group 42 and first visible monitor 0, the rows (42, 7) and (0,
                // 7, 42) are added.
                bool isChanged = false;
                DataTable cameraTable = GetCameraSettings();
                DataTable cameraGroupTable = viewManagerSettings.Tables[CameraGroup];
                // This is -1 when no group has IsSelected = 1. A row added with -1 then breaks the
                // foreign key to Groups while constraints are enforced, and the error is wrapped
                // below.
                int currentGroupID = GetCurrentGroupID();
                DataTable cameraMonitorTable = viewManagerSettings.Tables[CameraMonitor];
                // The current monitor is the first Monitor row with Visible = 1, or -1 when there
                // is none. MonitorID has no constraint, so -1 can be stored.
                int currentMonitorID = GetCurrentMonitorID();

                lock (cameraTable)
                {
                    foreach (DataRow row in cameraTable.Rows)
                    {
                        int camId = 0;
                        // "CameraId" finds the CameraID column because DataTable column lookup
                        // falls back to a case-insensitive match. Rows whose ID is DBNull or not
                        // an integer are skipped.
                        if (row["CameraId"] != DBNull.Value &&
                            int.TryParse(row["CameraId"].ToString(), out camId))
                        {
                            // One filter serves both tables, for example "CameraId = 7". The
                            // camera's group or monitor is not checked, so a link in any group
                            // counts as present.
                            var condition = string.Format("CameraId = {0}", camId);
                            if (!cameraGroupTable.Any(condition))
                            {
                                AddNewRowInCameraGroupTable(cameraGroupTable, currentGroupID, camId);
                                isChanged = true;
                            }

                            if (!cameraMonitorTable.Any(condition))
                            {
                                AddNewRowInCameraMonitorTable(cameraMonitorTable, currentMonitorID, camId, currentGroupID);
                                isChanged = true;
                            }
                        }
                    }
                }

                // The file is written only when a link was actually added, so a load with nothing
                // missing does not touch the database here.
                if (isChanged)
                    SyncData();
            }
            catch (System.Threading.ThreadAbortException) { throw; }
            catch (Exception ex) { throw new RestoreLostCameraRelationsException(ex); }
        }

        /// <summary>
        /// Добавляет новую строку в таблицу связи камеры и мониторов CameraMonitor с заданными входными параметрами
        /// </summary>
        /// <param name="table">таблица в которую добавляется новая строка</param>
        /// <param name="monitorId">ID монитора который определен в новой строке</param>
        /// <param name="cameraId">ID камеры которая определена в новой строке</param>
        /// <param name="groupID">ID группы ассоциированные с камерой и монитором</param>
        private void AddNewRowInCameraMonitorTable(DataTable table, int monitorId, int cameraId, int groupID)
        {
            // Rows.Add checks the row against the foreign keys from Camera and Groups when
            // constraints are enforced. An unknown camera or group ID therefore throws here.
            DataRow row = table.NewRow();
            row["MonitorId"] = monitorId;
            row["CameraId"] = cameraId;
            row["GroupID"] = groupID;
            table.Rows.Add(row);
        }

        /// <summary>
        /// Добавляет новую строку в таблицу связи камеры и групп CameraGroup с заданными входными параметрами
        /// </summary>
        /// <param name="table">таблица в которую добавляется новая строка</param>
        /// <param name="groupID">ID группы которая определена в новой строке</param>
        /// <param name="cameraId">ID камеры которая определена в новой строке</param>
        private void AddNewRowInCameraGroupTable(DataTable table, int groupID, int cameraId)
        {
            // CameraGroup has the primary key (GroupID, CameraID), so adding a pair that already
            // exists throws ConstraintException.
            DataRow row = table.NewRow();
            row["GroupID"] = groupID;
            row["CameraId"] = cameraId;
            table.Rows.Add(row);
        }

        /// <summary>
        /// Генерирует уникальный случайный ID для группы
        /// </summary>
        /// <returns></returns>
        public int GenerateNewGroupID()
        {
            // The seed is the low 32 bits of the current time's binary form. Two generators seeded
            // within the same tick return the same sequence. IsIDExist sees only rows already in
            // Groups, so each new ID must be added to Groups before the next one is requested.
            var rnd = new Random((int)DateTime.Now.ToBinary());
            // Next(Int32.MaxValue) returns 0 to Int32.MaxValue - 1. The result is therefore never
            // -1, the value that GetGroupID uses for "not found".
            int newID = rnd.Next(Int32.MaxValue);

            // Draws again until no Groups row has this ID. With few groups this almost always ends
            // on the first draw.
            while (IsIDExist(newID))
            {
                newID = rnd.Next(Int32.MaxValue);
            }

            return newID;
        }

        /// <summary>
        /// Проверяет уникальность заданного ID группы
        /// </summary>
        /// <param name="id">ID группы</param>
        /// <returns>true - если ID уже есть в БД</returns>
        private bool IsIDExist(int id)
        {
            // Select skips rows marked Deleted, so the ID of a group deleted in memory but not yet
            // synced counts as free.
            return viewManagerSettings.Tables["Groups"].Select("GroupID = " + id.ToString()).Length != 0;
        }

        /// <summary>
        /// загрузить данные из БД
        /// </summary>
        /// <param name="path">путь к файлу базы данных</param>
        /// <param name="storage">Модель данных</param>
        private void LoadDataFromDB(string path, ref DataSet storage)
        {
            try
            {
                // Each table is read whole and copied into storage under a fixed name. The tables
                // are added in this order: UserGrid, CameraMonitorView, MonitorView, Monitor,
                // ViewTemplate, CameraMonitor, CameraSignalAction, Groups, CameraGroup,
                // CameraSignalAction2. LoadSettings appends Camera after them.
                dbMan.Connect(path, "");

                DataSet monitorDS = null,
                    cameraMonitorViewDS = null,
                    monitorViewDS = null,
                    viewTemplDS = null,
                    cameraMonitorDS = null,
                    cameraSignalActionDS = null,
                    cameraSignalAction2DS = null,
                    groupsDS = null,
                    cameraGroupDS = null,
                    cameraToMonitorGroupT = null,
                    userGrid = null;


                monitorDS = (DataSet)dbMan.QuerryExecuteSellect("select * from Monitor", null);
                cameraMonitorViewDS = (DataSet)dbMan.QuerryExecuteSellect("select * from CameraMonitorView",
                    null);

                monitorViewDS = (DataSet)dbMan.QuerryExecuteSellect("select * from MonitorView", null);
                viewTemplDS = (DataSet)dbMan.QuerryExecuteSellect("select * from ViewTemplate", null);
                cameraMonitorDS = (DataSet)dbMan.QuerryExecuteSellect("select * from CameraMonitor", null);
                cameraSignalActionDS =
                    (DataSet)dbMan.QuerryExecuteSellect("select * from CameraSignalAction", null);
                cameraSignalAction2DS =
                    (DataSet)dbMan.QuerryExecuteSellect("select * from CameraSignalAction2", null);
                groupsDS = (DataSet)dbMan.QuerryExecuteSellect("select * from Groups", null);
                cameraGroupDS = (DataSet)dbMan.QuerryExecuteSellect("select * from CameraGroup", null);
                // Reads the file's own Camera table joined to CameraGroup. The result is used only
                // to seed CameraMonitor when that table is empty, and only its CameraID and
                // GroupID columns are read.
                cameraToMonitorGroupT = (DataSet)dbMan.QuerryExecuteSellect("select '0', c.cameraid, cg.groupid  from Camera as c join CameraGroup as cg on c.cameraid like cg.cameraid", null);
                userGrid = (DataSet)dbMan.QuerryExecuteSellect("select * from " + @"UserGrid", null);


                if (userGrid != null)
                {
                    DataTable ug = new DataTable();
                    // Copy detaches the rows from the query's DataSet, because a table can belong
                    // to only one DataSet. The empty DataTable created just before is replaced
                    // straight away.
                    ug = userGrid.Tables[0].Copy();
                    ug.TableName = "UserGrid";

                    // Every block creates storage if it is still null, so whichever table loads
                    // first creates the DataSet. A query that returns null just leaves that table
                    // out, and later lookups of that name return null.
                    if (storage == null)
                    {
                        storage = new DataSet();
                    }

                    storage.Tables.Add(ug);
                }

                if (cameraMonitorViewDS != null)
                {
                    DataTable dt = new DataTable();
                    dt = cameraMonitorViewDS.Tables[0].Copy();
                    dt.TableName = "CameraMonitorView";

                    if (storage == null)
                    {
                        storage = new DataSet();
                    }

                    storage.Tables.Add(dt);
                }

                if (monitorViewDS != null)
                {
                    DataTable dt = new DataTable();
                    dt = monitorViewDS.Tables[0].Copy();
                    dt.TableName = "MonitorView";

                    if (storage == null)
                    {
                        storage = new DataSet();
                    }

                    storage.Tables.Add(dt);
                }

                if (monitorDS != null)
                {
                    DataTable dt = new DataTable();
                    dt = monitorDS.Tables[0].Copy();
                    dt.TableName = "Monitor";

                    if (storage == null)
                    {
                        storage = new DataSet();
                    }

                    storage.Tables.Add(dt);
                }

                if (viewTemplDS != null)
                {
                    DataTable dt = new DataTable();
                    dt = viewTemplDS.Tables[0].Copy();
                    dt.TableName = "ViewTemplate";

                    if (storage == null)
                    {
                        storage = new DataSet();
                    }

                    storage.Tables.Add(dt);
                }

                if (cameraMonitorDS != null)
                {
                    // When CameraMonitor is empty, it gets one row on monitor 0 for each
                    // camera-group pair from the join. For example, pairs (3, g1) and (5, g1) give
                    // rows (0, 3, g1) and (0, 5, g1).
                    if (cameraMonitorDS.Tables[0].Rows.Count == 0)
                    {
                        foreach (DataRow row in cameraToMonitorGroupT.Tables[0].Rows)
                        {
                            DataRow monitorViewRow = cameraMonitorDS.Tables[0].NewRow();

                            monitorViewRow["MonitorID"] = 0;
                            monitorViewRow["CameraID"] = row["CameraID"];
                            monitorViewRow["GroupID"] = row["GroupID"];

                            cameraMonitorDS.Tables[0].Rows.Add(monitorViewRow);
                        }
                    }

                    // Copy keeps the seeded rows in the Added state, so SyncData later inserts
                    // them into the file.
                    DataTable dt = new DataTable();
                    dt = cameraMonitorDS.Tables[0].Copy();
                    dt.TableName = "CameraMonitor";

                    if (storage == null)
                    {
                        storage = new DataSet();
                    }

                    storage.Tables.Add(dt);
                }

                if (cameraSignalActionDS != null)
                {
                    DataTable dt = new DataTable();
                    dt = cameraSignalActionDS.Tables[0].Copy();
                    dt.TableName = "CameraSignalAction";

                    if (storage == null)
                    {
                        storage = new DataSet();
                    }

                    storage.Tables.Add(dt);
                }

                if (groupsDS != null)
                {
                    DataTable dt = new DataTable();
                    dt = groupsDS.Tables[0].Copy();
                    dt.TableName = "Groups";
                    // Groups is keyed on GroupID, and CameraGroup gets the composite key (GroupID,
                    // CameraID). Setting a key throws when the loaded data already has duplicates,
                    // which stops the load. The other tables have no key in memory.
                    dt.PrimaryKey = new DataColumn[] { dt.Columns["GroupID"] };

                    if (storage == null)
                    {
                        storage = new DataSet();
                    }

                    storage.Tables.Add(dt);
                }

                if (cameraGroupDS != null)
                {
                    DataTable dt = new DataTable();
                    dt = cameraGroupDS.Tables[0].Copy();
                    dt.TableName = "CameraGroup";
                    dt.PrimaryKey = new DataColumn[] { dt.Columns["GroupID"], dt.Columns["CameraID"] };

                    if (storage == null)
                    {
                        storage = new DataSet();
                    }

                    storage.Tables.Add(dt);
                }

                if (cameraSignalAction2DS != null)
                {
                    DataTable dt = new DataTable();
                    dt = cameraSignalAction2DS.Tables[0].Copy();
                    dt.TableName = "CameraSignalAction2";

                    if (storage == null)
                    {
                        storage = new DataSet();
                    }

                    storage.Tables.Add(dt);
                }
            }
            finally
            {
                // The connection is closed even when one of the queries throws.
                dbMan.Disconnect();
            }
        }

        /// <summary>
        /// Распарсить загруженную конфигурацию
        /// </summary>
        /// <param name="info">Загруженные конфигурация</param>
        private void ParseLoadedData(DataSet info)
        {
            // Если в конфигурации заданы мониторы
            if (info.Tables["MonitorView"].Rows.Count != 0)
            {
                //Добавить каждый монитор из конфигурации
                for (int i = 0; i < info.Tables["MonitorView"].Rows.Count; i++)
                {
                    // MonitorView can list the same MonitorID on several rows. This scan skips IDs
                    // that already have a Monitor, so each ID is built once.
                    bool isMonitorAlreadyExist = false;

                    foreach (Monitor m in monitorList)
                    {
                        if (m.MonitorID == Convert.ToInt32(info.Tables["MonitorView"].Rows[i]["MonitorID"]))
                        {
                            isMonitorAlreadyExist = true;
                        }
                    }

                    if (!isMonitorAlreadyExist)
                    {
                        int monitorNum = Convert.ToInt32(info.Tables["MonitorView"].Rows[i]["MonitorID"]);

                        try
                        {
                            // AddMonitor runs before the monitor's LoadSettings, so MonitorCreated
                            // handlers and the manager's subscriptions are in place while the
                            // monitor loads. Monitors other than 0 get their own SecondMainForm.
                            // Monitor 0's form comes from SetMainFormForMonitor.
                            Monitor m = new Monitor(monitorNum);
                            AddMonitor(m);
                            m.LoadSettings();

                            if (m.MonitorID != 0)
                            {
                                m.SetMainForm(new SecondMainForm(m.MonitorID));
                            }
                        }
                        catch (MonitorCreateException e)
                        {
                            // Only a failure to create monitor 0 is rethrown, which ends
                            // LoadSettings through its outer catch. For any other ID the exception
                            // is dropped and that monitor is left out.
                            if (monitorNum == 0)
                            {
                                throw e;
                            }
                        }
                    }
                }
            }
            else
            {
                // A file with no MonitorView rows starts from the defaults.
                LoadDefaultSettings();
            }
        }

        /// <summary>
        /// Загрузить настройки по умолчанию
        /// </summary>
        private void LoadDefaultSettings()
        {
            {
                // Monitor 0 is always created. Unlike ParseLoadedData, it loads its settings
                // before it is added, so handlers of MonitorCreated see a monitor that has already
                // loaded.
                Monitor m = new Monitor(0);
                m.LoadSettings();
                AddMonitor(m);
            }

            // A second monitor is built only when screen index 1 exists. It is hidden before
            // loading, and no SecondMainForm is set for it here.
            if (ToolsClass.GetScreenFromIndex(1) != null)
            {
                Monitor m = new Monitor(1);
                m.Hide();
                m.LoadSettings();
                AddMonitor(m);
            }
        }

        /// <summary>
        /// Синхронизировать данные с файлом базы данных
        /// </summary>
        public void SyncData()
        {
            // Writes all eleven tables in this order. Camera is included, so camera rows edited in
            // the pool's table are written to this settings file as well.
            this.SyncData("Monitor", "ViewTemplate", "MonitorView",
                          "CameraMonitorView", "CameraMonitor", "Camera", "CameraSignalAction",
                          "CameraSignalAction2", "Groups", "CameraGroup", @"UserGrid");
        }

        /// <summary>
        /// Синхронизировать определенные таблицы данных с файлом базы данных
        /// </summary>
        /// <param name="tableNames">имя таблицы</param>
        public void SyncData(params string[] tableNames)
        {
            // On a failure the tables already committed to the database accept their row states,
            // while the failing table, the tables after it and those not named in this call keep
            // their pending changes. The error is then rethrown as UpdateDBDataException.
            int committed = 0;
            try
            {
                // One connection serves every named table. Each table gets its own transaction and
                // its own lock, so a table that commits stays committed even if a later table
                // fails.
                dbMan.Connect(settingsPath, "");

                // Reused for every table. It holds only the deleted rows of the table currently
                // being written.
                DataTable changes = new DataTable();

                foreach (string TableName in tableNames)
                {
                    switch (TableName)
                    {
                        case "Monitor":
                            {
                                DataTable monitorSettings = viewManagerSettings.Tables["Monitor"];

                                var lockObject = monitorSettings;
                                var lockTaken = false;
                                try
                                {
                                    System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                                    // The table stays locked from collecting its changes until
                                    // commit, so rows cannot change state between the delete and
                                    // insert/update passes.
                                    dbMan.TransactBegin();

                                    // GetChanges returns a copy holding only the deleted rows, or
                                    // null when there are none. The original rows stay Deleted
                                    // until the AcceptChanges after all tables are written.
                                    changes = monitorSettings.GetChanges(DataRowState.Deleted);
                                    if (changes != null && changes.Rows != null)
                                        for (int f = 0; f < changes.Rows.Count; f++)
                                        {
                                            // RejectChanges on the copy restores the row's values
                                            // so the key can be read, because reading a Deleted
                                            // row throws DeletedRowInaccessibleException. The copy
                                            // is not part of the DataSet, so the cascade rules do
                                            // not apply to it.
                                            changes.Rows[f].RejectChanges();
                                            dbMan.QuerryExecuteVoid("delete from Monitor where MonitorID=?",
                                                new object[] { changes.Rows[f]["MonitorID"] });
                                        }

                                    // Added rows are inserted and Modified rows are updated by
                                    // key. Unchanged rows, and Deleted rows that were already
                                    // handled, match neither test.
                                    foreach (DataRow row in monitorSettings.Rows)
                                    {
                                        if (row.RowState == DataRowState.Added)
                                            dbMan.InsertWithoutGen("Monitor", row);
                                        if (row.RowState == DataRowState.Modified)
                                        {
                                            List<string> PKRows = new List<string>();
                                            PKRows.Add(monitorSettings.Columns["MonitorID"].ColumnName);
                                            dbMan.UpdateFromRow("Monitor", row, "MonitorID=" + Convert.ToString(row["MonitorID"]),
                                                PKRows);
                                        }
                                    }

                                    dbMan.TransactCommit();
                                }
                                finally
                                {
                                    if (lockTaken)
                                        System.Threading.Monitor.Exit(lockObject);
                                }

                                break;
                            }
                        case "ViewTemplate":
                            {
                                DataTable viewTemplate = viewManagerSettings.Tables["ViewTemplate"];

                                var lockObject = viewTemplate;
                                var lockTaken = false;
                                try
                                {
                                    System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                                    dbMan.TransactBegin();

                                    changes = viewTemplate.GetChanges(DataRowState.Deleted);
                                    if (changes != null && changes.Rows != null)
                                        for (int f = 0; f < changes.Rows.Count; f++)
                                        {
                                            changes.Rows[f].RejectChanges();
                                            dbMan.QuerryExecuteVoid(
                                                "delete from ViewTemplate where ViewTemplateID=?",
                                                new object[] { changes.Rows[f]["ViewTemplateID"] });
                                        }

                                    foreach (DataRow row in viewTemplate.Rows)
                                    {
                                        // New ViewTemplate rows are inserted through the
                                        // GEN_ViewTemplate generator that CheckTable created,
                                        // naming ViewTemplateID as the generated column.
                                        if (row.RowState == DataRowState.Added)
                                            dbMan.InsertWithGenReturn("ViewTemplate", row, "GEN_ViewTemplate", "ViewTemplateID");
                                        if (row.RowState == DataRowState.Modified)
                                        {
                                            List<string> PKRows = new List<string>();
                                            PKRows.Add(viewTemplate.Columns["ViewTemplateID"].ColumnName);
                                            dbMan.UpdateFromRow("ViewTemplate", row, "ViewTemplateID=" + Convert.ToString(row["ViewTemplateID"]),
                                                PKRows);
                                        }
                                    }

                                    dbMan.TransactCommit();
                                }
                                finally
                                {
                                    if (lockTaken)
                                        System.Threading.Monitor.Exit(lockObject);
                                }

                                break;
                            }
                        case "MonitorView":
                            {
                                DataTable monitorView = viewManagerSettings.Tables["MonitorView"];

                                var lockObject = monitorView;
                                var lockTaken = false;
                                try
                                {
                                    System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                                    dbMan.TransactBegin();

                                    changes = monitorView.GetChanges(DataRowState.Deleted);
                                    if (changes != null && changes.Rows != null)
                                        for (int f = 0; f < changes.Rows.Count; f++)
                                        {
                                            changes.Rows[f].RejectChanges();
                                            dbMan.QuerryExecuteVoid("delete from MonitorView where MonitorViewListID=?",
                                                new object[] { changes.Rows[f]["MonitorViewListID"] });
                                        }

                                    foreach (DataRow row in monitorView.Rows)
                                    {
                                        // New MonitorView rows use GEN_MonitorView in the same
                                        // way, with MonitorViewListID as the generated column.
                                        if (row.RowState == DataRowState.Added)
                                            dbMan.InsertWithGenReturn("MonitorView", row, "GEN_MonitorView", "MonitorViewListID");
                                        if (row.RowState == DataRowState.Modified)
                                        {
                                            List<string> PKRows = new List<string>();
                                            PKRows.Add(monitorView.Columns["MonitorViewListID"].ColumnName);
                                            dbMan.UpdateFromRow("MonitorView", row, "MonitorViewListID=" + Convert.ToString(row["MonitorViewListID"]),
                                                PKRows);
                                        }
                                    }

                                    dbMan.TransactCommit();
                                }
                                finally
                                {
                                    if (lockTaken)
                                        System.Threading.Monitor.Exit(lockObject);
                                }

                                break;
                            }
                        case "CameraMonitorView":
                            {
                                DataTable cameraMonitorView = viewManagerSettings.Tables["CameraMonitorView"];

                                var lockObject = cameraMonitorView;
                                var lockTaken = false;
                                try
                                {
                                    System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                                    dbMan.TransactBegin();

                                    changes = cameraMonitorView.GetChanges(DataRowState.Deleted);
                                    if (changes != null && changes.Rows != null)
                                        for (int f = 0; f < changes.Rows.Count; f++)
                                        {
                                            changes.Rows[f].RejectChanges();
                                            // A panel link is deleted only where
                                            // MonitorViewListID, PanelNum and GroupID all match,
                                            // so the same panel in another group keeps its camera.
                                            dbMan.QuerryExecuteVoid(
                                                "delete from CameraMonitorView where MonitorViewListID=? and PanelNum=? and GroupID=?",
                                                new object[] { changes.Rows[f]["MonitorViewListID"], changes.Rows[f]["PanelNum"],
                                                    changes.Rows[f]["GroupID"]});
                                        }

                                    foreach (DataRow row in cameraMonitorView.Rows)
                                    {
                                        if (row.RowState == DataRowState.Added)
                                            dbMan.InsertWithoutGen("CameraMonitorView", row);
                                        if (row.RowState == DataRowState.Modified)
                                        {
                                            List<string> PKRows = new List<string>();
                                            PKRows.Add(cameraMonitorView.Columns["MonitorViewListID"].ColumnName);
                                            PKRows.Add(cameraMonitorView.Columns["PanelNum"].ColumnName);
                                            PKRows.Add(cameraMonitorView.Columns["GroupID"].ColumnName);
                                            dbMan.UpdateFromRow("CameraMonitorView", row, "MonitorViewListID=" + Convert.ToString(row["MonitorViewListID"]) +
                                                " and PanelNum=" + Convert.ToString(row["PanelNum"]) + " and GroupID=" + Convert.ToString(row["GroupID"]), PKRows);
                                        }
                                    }

                                    dbMan.TransactCommit();
                                }
                                finally
                                {
                                    if (lockTaken)
                                        System.Threading.Monitor.Exit(lockObject);
                                }

                                break;
                            }
                        case "CameraMonitor":
                            {
                                DataTable cameraMonitor = viewManagerSettings.Tables["CameraMonitor"];

                                var lockObject = cameraMonitor;
                                var lockTaken = false;
                                try
                                {
                                    System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                                    dbMan.TransactBegin();

                                    changes = cameraMonitor.GetChanges(DataRowState.Deleted);
                                    if (changes != null && changes.Rows != null)
                                        for (int f = 0; f < changes.Rows.Count; f++)
                                        {
                                            changes.Rows[f].RejectChanges();
                                            dbMan.QuerryExecuteVoid(
                                                "delete from CameraMonitor where MonitorID=? and CameraID=? and GroupID=?",
                                                    new object[] { changes.Rows[f]["MonitorID"], changes.Rows[f]["CameraID"], changes.Rows[f]["GroupID"] });
                                        }

                                    foreach (DataRow row in cameraMonitor.Rows)
                                    {
                                        if (row.RowState == DataRowState.Added)
                                            dbMan.InsertWithoutGen("CameraMonitor", row);
                                        if (row.RowState == DataRowState.Modified)
                                        {
                                            List<string> PKRows = new List<string>();
                                            PKRows.Add(cameraMonitor.Columns["MonitorID"].ColumnName);
                                            PKRows.Add(cameraMonitor.Columns["CameraID"].ColumnName);
                                            PKRows.Add(cameraMonitor.Columns["GroupID"].ColumnName);
                                            dbMan.UpdateFromRow("CameraMonitor", row, "MonitorID=" + Convert.ToString(row["MonitorID"]) + " and CameraID=" + Convert.ToString(row["CameraID"]) + " and GroupID=" + Convert.ToString(row["GroupID"]), PKRows);
                                        }
                                    }

                                    dbMan.TransactCommit();
                                }
                                finally
                                {
                                    if (lockTaken)
                                        System.Threading.Monitor.Exit(lockObject);
                                }

                                break;
                            }
                        case "Camera":
                            {
                                DataTable camera = viewManagerSettings.Tables["Camera"];

                                var lockObject = camera;
                                var lockTaken = false;
                                try
                                {
                                    System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                                    dbMan.TransactBegin();

                                    changes = camera.GetChanges(DataRowState.Deleted);
                                    if (changes != null && changes.Rows != null)
                                        for (int f = 0; f < changes.Rows.Count; f++)
                                        {
                                            changes.Rows[f].RejectChanges();
                                            dbMan.QuerryExecuteVoid("delete from Camera where CameraID=?",
                                                new object[] { changes.Rows[f]["CameraID"] });
                                            // Each processed row is removed from the copy and f is
                                            // stepped back, so the loop stays at index 0 until the
                                            // copy is empty. The camera table itself is not
                                            // touched here.
                                            changes.Rows.RemoveAt(f);
                                            f--;
                                        }

                                    foreach (DataRow row in camera.Rows)
                                    {
                                        if (row.RowState == DataRowState.Added)
                                            dbMan.InsertWithoutGen("Camera", row);
                                        if (row.RowState == DataRowState.Modified)
                                        {
                                            List<string> PKRows = new List<string>();
                                            PKRows.Add(camera.Columns["CameraID"].ColumnName);
                                            dbMan.UpdateFromRow("Camera", row, "CameraID=" + Convert.ToString(row["CameraID"]),
                                                PKRows);

                                        }
                                    }

                                    dbMan.TransactCommit();
                                }
                                finally
                                {
                                    if (lockTaken)
                                        System.Threading.Monitor.Exit(lockObject);
                                }

                                break;
                            }
                        case "CameraSignalAction":
                            {
                                DataTable cameraSignalAction = viewManagerSettings.Tables["CameraSignalAction"];

                                var lockObject = cameraSignalAction;
                                var lockTaken = false;
                                try
                                {
                                    System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                                    dbMan.TransactBegin();

                                    changes = cameraSignalAction.GetChanges(DataRowState.Deleted);
                                    if (changes != null && changes.Rows != null)
                                        for (int f = 0; f < changes.Rows.Count; f++)
                                        {
                                            changes.Rows[f].RejectChanges();
                                            dbMan.QuerryExecuteVoid(
                                                "delete from CameraSignalAction where (SignalActionType=? and CameraSignalType=? and CameraID=?)",
                                                new object[] { changes.Rows[f]["SignalActionType"], changes.Rows[f]["CameraSignalType"], changes.Rows[f]["CameraID"] });
                                        }

                                    foreach (DataRow row in cameraSignalAction.Rows)
                                    {
                                        if (row.RowState == DataRowState.Added)
                                            dbMan.InsertWithoutGen("CameraSignalAction", row);
                                        if (row.RowState == DataRowState.Modified)
                                        {
                                            List<string> PKRows = new List<string>();
                                            PKRows.Add(cameraSignalAction.Columns["CameraID"].ColumnName);
                                            PKRows.Add(
                                                cameraSignalAction.Columns["CameraSignalType"]
                                                    .ColumnName);
                                            PKRows.Add(
                                                cameraSignalAction.Columns["SignalActionType"].ColumnName);

                                            // The key values are placed into the WHERE text as
                                            // literals. Single quotes are doubled so a value such
                                            // as a'b becomes 'a''b' and stays inside its literal.
                                            // CameraID is inserted through its string form.
                                            dbMan.UpdateFromRow(
                                                "CameraSignalAction",
                                                row,
                                                "(CameraID=" + row["CameraID"] + " and " +
                                                "CameraSignalType='" + Convert.ToString(row["CameraSignalType"]).Replace("'", "''") +
                                                "' and SignalActionType='" + Convert.ToString(row["SignalActionType"]).Replace("'", "''") + "')", PKRows);
                                        }
                                    }

                                    dbMan.TransactCommit();
                                }
                                finally
                                {
                                    if (lockTaken)
                                        System.Threading.Monitor.Exit(lockObject);
                                }

                                break;
                            }
                        case "CameraSignalAction2":
                            {
                                DataTable cameraSignalAction2 = viewManagerSettings.Tables["CameraSignalAction2"];

                                var lockObject = cameraSignalAction2;
                                var lockTaken = false;
                                try
                                {
                                    System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                                    dbMan.TransactBegin();

                                    changes = cameraSignalAction2.GetChanges(DataRowState.Deleted);
                                    if (changes != null && changes.Rows != null)
                                        for (int f = 0; f < changes.Rows.Count; f++)
                                        {
                                            changes.Rows[f].RejectChanges();
                                            dbMan.QuerryExecuteVoid(
                                                "delete from CameraSignalAction2 where (SignalActionType=? and CameraSignalType=? and CameraID=?)",
                                                new object[] { changes.Rows[f]["SignalActionType"], changes.Rows[f]["CameraSignalType"], changes.Rows[f]["CameraID"] });

                                        }

                                    foreach (DataRow row in cameraSignalAction2.Rows)
                                    {
                                        if (row.RowState == DataRowState.Added)
                                            dbMan.InsertWithoutGen("CameraSignalAction2", row);
                                        if (row.RowState == DataRowState.Modified)
                                        {
                                            List<string> PKRows = new List<string>();
                                            PKRows.Add(cameraSignalAction2.Columns["CameraID"].ColumnName);
                                            PKRows.Add(
                                                cameraSignalAction2.Columns["CameraSignalType"].ColumnName);
                                            PKRows.Add(
                                                cameraSignalAction2.Columns["SignalActionType"].ColumnName);

                                            dbMan.UpdateFromRow(
                                                "CameraSignalAction2",
                                                row,
                                                "(CameraID=" + row["CameraID"] + " and " +
                                                "CameraSignalType='" + Convert.ToString(row["CameraSignalType"]).Replace("'", "''") +
                                                "' and SignalActionType='" + Convert.ToString(row["SignalActionType"]).Replace("'", "''") + "')", PKRows);
                                        }
                                    }

                                    dbMan.TransactCommit();
                                }
                                finally
                                {
                                    if (lockTaken)
                                        System.Threading.Monitor.Exit(lockObject);
                                }

                                break;
                            }
                        case "Groups":
                            {
                                DataTable groups = viewManagerSettings.Tables["Groups"];

                                var lockObject = groups;
                                var lockTaken = false;
                                try
                                {
                                    System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                                    dbMan.TransactBegin();

                                    changes = groups.GetChanges(DataRowState.Deleted);
                                    if (changes != null && changes.Rows != null)
                                        for (int f = 0; f < changes.Rows.Count; f++)
                                        {
                                            changes.Rows[f].RejectChanges();
                                            dbMan.QuerryExecuteVoid(
                                                "delete from Groups where GroupID=?",
                                                new object[] { changes.Rows[f]["GroupID"] });
                                        }

                                    foreach (DataRow row in groups.Rows)
                                    {
                                        if (row.RowState == DataRowState.Added)
                                            dbMan.InsertWithoutGen("Groups", row);
                                        if (row.RowState == DataRowState.Modified)
                                        {
                                            List<string> PKRows = new List<string>();
                                            PKRows.Add(groups.Columns["GroupID"].ColumnName);
                                            dbMan.UpdateFromRow("Groups", row, "GroupID = " + Convert.ToString(row["GroupID"]), PKRows);
                                        }
                                    }

                                    dbMan.TransactCommit();
                                }
                                finally
                                {
                                    if (lockTaken)
                                        System.Threading.Monitor.Exit(lockObject);
                                }

                                break;
                            }
                        case "CameraGroup":
                            {
                                DataTable cameraGroup = viewManagerSettings.Tables["CameraGroup"];

                                var lockObject = cameraGroup;
                                var lockTaken = false;
                                try
                                {
                                    System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                                    dbMan.TransactBegin();

                                    changes = cameraGroup.GetChanges(DataRowState.Deleted);
                                    if (changes != null && changes.Rows != null)
                                        for (int f = 0; f < changes.Rows.Count; f++)
                                        {
                                            changes.Rows[f].RejectChanges();
                                            dbMan.QuerryExecuteVoid("delete from CameraGroup where GroupID = ? and CameraID = ?", new object[] { changes.Rows[f]["GroupID"], changes.Rows[f]["CameraID"] });
                                        }

                                    foreach (DataRow row in cameraGroup.Rows)
                                    {
                                        if (row.RowState == DataRowState.Added)
                                            dbMan.InsertWithoutGen("CameraGroup", row);
                                        if (row.RowState == DataRowState.Modified)
                                        {
                                            List<string> PKRows = new List<string>();
                                            PKRows.Add(cameraGroup.Columns["GroupID"].ColumnName);
                                            PKRows.Add(cameraGroup.Columns["CameraID"].ColumnName);
                                            dbMan.UpdateFromRow("CameraGroup", row, "GroupID = " + Convert.ToString(row["GroupID"]) + " and CameraID = " + Convert.ToString(row["CameraID"]), PKRows);
                                        }
                                    }

                                    dbMan.TransactCommit();
                                }
                                finally
                                {
                                    if (lockTaken)
                                        System.Threading.Monitor.Exit(lockObject);
                                }

                                break;
                            }
                        case @"UserGrid":
                            {
                                DataTable viewUserGrid = viewManagerSettings.Tables[@"UserGrid"];

                                var lockObject = viewUserGrid;
                                var lockTaken = false;
                                try
                                {
                                    System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                                    dbMan.TransactBegin();

                                    changes = viewUserGrid.GetChanges(DataRowState.Deleted);
                                    if (changes != null && changes.Rows != null)
                                        for (int f = 0; f < changes.Rows.Count; f++)
                                        {
                                            changes.Rows[f].RejectChanges();
                                            // Deleted UserGrid rows are matched by ViewTemplateID
                                            // alone, so every row in the file with that template
                                            // ID is removed.
                                            dbMan.QuerryExecuteVoid("delete from UserGrid where ViewTemplateID = ?",
                                                new object[] { changes.Rows[f]["ViewTemplateID"] });
                                        }

                                    foreach (DataRow row in viewUserGrid.Rows)
                                    {
                                        if (row.RowState == DataRowState.Added)
                                            dbMan.InsertWithoutGen(@"UserGrid", row);
                                        if (row.RowState == DataRowState.Modified)
                                        {
                                            List<string> PKRows = new List<string>();
                                            PKRows.Add(viewUserGrid.Columns["ViewTemplateID"].ColumnName);
                                            dbMan.UpdateFromRow(@"UserGrid", row, "ViewTemplateID=" + Convert.ToString(row["ViewTemplateID"]),
                                                PKRows);
                                        }
                                    }

                                    dbMan.TransactCommit();
                                }
                                finally
                                {
                                    if (lockTaken)
                                        System.Threading.Monitor.Exit(lockObject);
                                }

                                break;

                            }
                    }
                    // Counts table names whose case finished. A name that matches no case writes
                    // nothing but is still counted.
                    committed++;
                }


                // Row states of the listed tables are accepted only after every one was written. The
                // states of a table not yet written are kept until then so a failing call can be
                // retried with the same pending changes; other tables keep theirs for the call that
                // writes them.
                foreach (string TableName in tableNames)
                    viewManagerSettings.Tables[TableName].AcceptChanges();
            }
            catch (Exception ex)
            {
                // For example, with names [Monitor, ViewTemplate, MonitorView] and a failure in
                // MonitorView, committed is 2. Only Monitor and ViewTemplate accept their row
                // states.
                foreach (string TableName in tableNames.Take(committed))
                    viewManagerSettings.Tables[TableName].AcceptChanges();
                throw new UpdateDBDataException(settingsPath, ex);
            }
            finally { dbMan.Disconnect(); }
        }

        /// <summary>
        /// Инициализировать связи между таблицами
        /// </summary>
        private void InitRelations()
        {
            // Every relation is created with createConstraints false. The relations only link
            // parent and child rows for navigation; the constraints that enforce anything are
            // added one by one further down.
            DataRelation monitor_monitorView =
                new DataRelation("Monitor_MonitorView", "Monitor",
                    "MonitorView",
                    new string[] { "MonitorID" }, new string[] { "MonitorID" }, false);

            DataRelation viewTempalte_monitorView = new DataRelation("ViewTemplate_MonitorView", "ViewTemplate",
                "MonitorView",
                new string[] { "ViewTemplateID" }, new string[] { "ViewTemplateID" }, false);

            DataRelation monitorView_cameraMonitorView = new DataRelation("MonitorView_CameraMonitorView", "MonitorView",
                "CameraMonitorView",
                new string[] { "MonitorViewListID" },
                new string[] { "MonitorViewListID" }, false);

            DataRelation camera_cameraMonitorView = new DataRelation("Camera_CameraMonitorView", "Camera",
                "CameraMonitorView",
                new string[] { "CameraID" },
                new string[] { "CameraID" }, false);

            DataRelation camera_cameraMonitor = new DataRelation("Camera_CameraMonitor", "Camera",
                "CameraMonitor",
                new string[] { "CameraID" },
                new string[] { "CameraID" }, false);

            DataRelation camera_cameraSignalAction = new DataRelation("Camera_CameraSignalAction", "Camera",
                "CameraSignalAction",
                new string[] { "CameraID" },
                new string[] { "CameraID" }, false);

            var camera_cameraGroup = new DataRelation("Camera_CameraGroup", "Camera", "CameraGroup", new string[] { "CameraID" }, new string[] { "CameraID" }, false);
            DataRelation groups_cameraGroup = new DataRelation("Groups_CameraGroup", "Groups", "CameraGroup", new string[] { "GroupID" }, new string[] { "GroupID" }, false);
            DataRelation groups_cameraMonitorView = new DataRelation("Groups_CameraMonitorView", "Groups", "CameraMonitorView", new string[] { "GroupID" }, new string[] { "GroupID" }, false);
            DataRelation groups_cameraMonitor = new DataRelation("Groups_CameraMonitor", "Groups", "CameraMonitor", new string[] { "GroupID" }, new string[] { "GroupID" }, false);

            DataRelation camera_cameraSignalAction2 = new DataRelation("Camera_CameraSignalAction2", "Camera",
                "CameraSignalAction2",
                new string[] { "CameraID" }, new string[] { "CameraID" }, false);

            // The DataSet stays in initialisation mode until the EndInit call at the end of this
            // method.
            viewManagerSettings.BeginInit();

            viewManagerSettings.Relations.AddRange(new DataRelation[] {
                monitor_monitorView, viewTempalte_monitorView,
                monitorView_cameraMonitorView, camera_cameraMonitorView, camera_cameraMonitor, camera_cameraSignalAction, camera_cameraGroup, groups_cameraGroup,
                groups_cameraMonitorView, groups_cameraMonitor, camera_cameraSignalAction2
            });

            // CameraID becomes unique without being a primary key. Duplicate camera IDs make this
            // throw, which ends the load through LoadSettings' catch.
            viewManagerSettings.Tables["Camera"].Constraints.Add(new UniqueConstraint("UniqueCameraID", viewManagerSettings.Tables["Camera"].Columns["CameraID"], false));

            bool isSomeoneRowRemoved;

            #region Prepare data for constraints for CameraSignalAction

            ForeignKeyConstraint csaFK = null;
            // The foreign-key add throws while CameraSignalAction rows refer to cameras that are
            // not in Camera. The loop deletes rows and retries until an attempt deletes nothing.
            // The loop also ends when a failure deletes no rows, and the constraint is then left
            // off.
            do
            {
                isSomeoneRowRemoved = false;
                try
                {
                    // DeleteRule Cascade removes a camera's signal actions when the camera row is
                    // deleted. AcceptRejectRule Cascade carries AcceptChanges and RejectChanges on
                    // a camera row to these child rows. UpdateRule None leaves child IDs unchanged
                    // when a camera ID changes.
                    csaFK = new ForeignKeyConstraint(viewManagerSettings.Tables["Camera"].Columns["CameraID"], viewManagerSettings.Tables["CameraSignalAction"].Columns["CameraID"]);
                    if (csaFK != null)
                    {
                        csaFK.AcceptRejectRule = AcceptRejectRule.Cascade;
                        csaFK.DeleteRule = Rule.Cascade;
                        csaFK.UpdateRule = Rule.None;
                    }

                    viewManagerSettings.Tables["CameraSignalAction"].BeginInit();
                    viewManagerSettings.Tables["CameraSignalAction"].Constraints.Add(csaFK);
                    viewManagerSettings.Tables["CameraSignalAction"].EndInit();
                }
                catch (Exception)
                {
                    // Builds one flag per CameraSignalAction row from its first column and the
                    // first column of every Camera row. This relies on CameraID being the first
                    // column of both tables.
                    var columnMatches = viewManagerSettings.Tables["CameraSignalAction"].AsEnumerable()
                        .Select(a_row => a_row.Field<int>(0).In(viewManagerSettings.Tables["Camera"]
                        .AsEnumerable().Select(b_row => b_row.Field<int>(0)).ToArray()));

                    var removingIndex = new List<int>();

                    for (int i = 0; i < columnMatches.ToArray().Length; i++)
                    {
                        if (!columnMatches.ToArray()[i])
                        {
                            removingIndex.Add(i);
                        }
                    }

                    // Delete runs from the highest index down, so the stored indexes stay valid.
                    // It marks loaded rows as Deleted, so SyncData then removes them from the
                    // file.
                    for (int i = removingIndex.Count - 1; i >= 0; i--)
                    {
                        isSomeoneRowRemoved = true; viewManagerSettings.Tables["CameraSignalAction"].Rows[removingIndex[i]].Delete();
                    }
                }
            } while (isSomeoneRowRemoved);

            #endregion

            #region Prepare data for constraints for CameraSignalAction2

            do
            {
                isSomeoneRowRemoved = false;
                try
                {
                    ForeignKeyConstraint csa2FK = new ForeignKeyConstraint(viewManagerSettings.Tables["Camera"].Columns["CameraID"], viewManagerSettings.Tables["CameraSignalAction2"].Columns["CameraID"]);
                    csa2FK.AcceptRejectRule = AcceptRejectRule.Cascade;
                    csa2FK.DeleteRule = Rule.Cascade;
                    csa2FK.UpdateRule = Rule.None;

                    viewManagerSettings.Tables["CameraSignalAction2"].BeginInit();
                    viewManagerSettings.Tables["CameraSignalAction2"].Constraints.Add(csa2FK);
                    viewManagerSettings.Tables["CameraSignalAction2"].EndInit();
                }
                catch (Exception)
                {
                    var columnMatches = viewManagerSettings.Tables["CameraSignalAction2"].AsEnumerable()
                        .Select(a_row => a_row.Field<int>(0).In(viewManagerSettings.Tables["Camera"]
                        .AsEnumerable().Select(b_row => b_row.Field<int>(0)).ToArray()));

                    var removingIndex = new List<int>();

                    for (int i = 0; i < columnMatches.ToArray().Length; i++)
                    {
                        if (!columnMatches.ToArray()[i])
                        {
                            removingIndex.Add(i);
                        }
                    }

                    for (int i = removingIndex.Count - 1; i >= 0; i--)
                    {
                        isSomeoneRowRemoved = true;
                        viewManagerSettings.Tables["CameraSignalAction2"].Rows[removingIndex[i]].Delete();
                    }
                }
            } while (isSomeoneRowRemoved);

            #endregion

            #region Prepare data for constraints for CameraMonitor

            // CameraMonitor gets its camera foreign key without the cleanup loop. A CameraMonitor
            // row for an unknown camera makes this Add throw and stops the load.
            ForeignKeyConstraint cmFK = new ForeignKeyConstraint(
                viewManagerSettings.Tables["Camera"].Columns["CameraID"],
                viewManagerSettings.Tables["CameraMonitor"].Columns["CameraID"]);

            cmFK.AcceptRejectRule = AcceptRejectRule.Cascade;
            cmFK.DeleteRule = Rule.Cascade;
            cmFK.UpdateRule = Rule.None;

            viewManagerSettings.Tables["CameraMonitor"].BeginInit();
            viewManagerSettings.Tables["CameraMonitor"].Constraints.Add(cmFK);
            viewManagerSettings.Tables["CameraMonitor"].EndInit();

            #endregion

            #region Prepare data for constraints for CameraGroup

            // Same retry pattern for CameraGroup. The flags here come from column 1, because
            // CameraID is the second column in CheckDB's CameraGroup definition.
            do
            {
                isSomeoneRowRemoved = false;
                try
                {
                    var cameraGroupFK = new ForeignKeyConstraint(viewManagerSettings.Tables["Camera"].Columns["CameraID"],
                        viewManagerSettings.Tables["CameraGroup"].Columns["CameraID"]);

                    if (cameraGroupFK != null)
                    {
                        cameraGroupFK.AcceptRejectRule = AcceptRejectRule.Cascade;
                        cameraGroupFK.DeleteRule = Rule.Cascade;
                        cameraGroupFK.UpdateRule = Rule.None;
                    }

                    viewManagerSettings.Tables["CameraGroup"].BeginInit();
                    viewManagerSettings.Tables["CameraGroup"].Constraints.Add(cameraGroupFK);
                    viewManagerSettings.Tables["CameraGroup"].EndInit();
                }
                catch (Exception)
                {
                    var columnMatches = viewManagerSettings.Tables["CameraGroup"].AsEnumerable()
                        .Select(a_row => a_row.Field<int>(1).In(viewManagerSettings.Tables["Camera"]
                        .AsEnumerable().Select(b_row => b_row.Field<int>(0)).ToArray()));

                    var matches = columnMatches.ToArray();

                    for (int i = matches.Length - 1; i >= 0; i--)
                    {
                        if (!matches[i])
                        {
                            isSomeoneRowRemoved = true;
                            // RemoveAt drops the row from the table outright instead of marking it
                            // Deleted. Removed rows are therefore gone from memory only, and
                            // SyncData leaves them in the file.
                            viewManagerSettings.Tables["CameraGroup"].Rows.RemoveAt(i);
                        }
                    }
                }
            } while (isSomeoneRowRemoved);

            #endregion

            // The Groups foreign keys on CameraGroup, CameraMonitor and CameraMonitorView have no
            // cleanup loop. A row with a GroupID missing from Groups stops the load. Deleting a
            // group cascades to all three child tables.
            ForeignKeyConstraint cameraGroupGroupsFK = new ForeignKeyConstraint(
                viewManagerSettings.Tables["Groups"].Columns["GroupID"],
                viewManagerSettings.Tables["CameraGroup"].Columns["GroupID"]);

            if (cameraGroupGroupsFK != null)
            {
                cameraGroupGroupsFK.AcceptRejectRule = AcceptRejectRule.Cascade;
                cameraGroupGroupsFK.DeleteRule = Rule.Cascade;
                cameraGroupGroupsFK.UpdateRule = Rule.None;
            }

            viewManagerSettings.Tables["CameraGroup"].BeginInit();
            viewManagerSettings.Tables["CameraGroup"].Constraints.Add(cameraGroupGroupsFK);
            viewManagerSettings.Tables["CameraGroup"].EndInit();

            ForeignKeyConstraint cameraMonitorGroupsFK = new ForeignKeyConstraint(
                viewManagerSettings.Tables["Groups"].Columns["GroupID"],
                viewManagerSettings.Tables["CameraMonitor"].Columns["GroupID"]);

            if (cameraMonitorGroupsFK != null)
            {
                cameraMonitorGroupsFK.AcceptRejectRule = AcceptRejectRule.Cascade;
                cameraMonitorGroupsFK.DeleteRule = Rule.Cascade;
                cameraMonitorGroupsFK.UpdateRule = Rule.None;
            }

            viewManagerSettings.Tables["CameraMonitor"].BeginInit();
            viewManagerSettings.Tables["CameraMonitor"].Constraints.Add(cameraMonitorGroupsFK);
            viewManagerSettings.Tables["CameraMonitor"].EndInit();

            ForeignKeyConstraint cameraMonitorViewGroupsFK = new ForeignKeyConstraint(
                viewManagerSettings.Tables["Groups"].Columns["GroupID"],
                viewManagerSettings.Tables["CameraMonitorView"].Columns["GroupID"]);

            if (cameraMonitorViewGroupsFK != null)
            {
                cameraMonitorViewGroupsFK.AcceptRejectRule = AcceptRejectRule.Cascade;
                cameraMonitorViewGroupsFK.DeleteRule = Rule.Cascade;
                cameraMonitorViewGroupsFK.UpdateRule = Rule.None;
            }

            viewManagerSettings.Tables["CameraMonitorView"].BeginInit();
            viewManagerSettings.Tables["CameraMonitorView"].Constraints.Add(cameraMonitorViewGroupsFK);
            viewManagerSettings.Tables["CameraMonitorView"].EndInit();

            // Ends the initialisation started before the relations were added. From here on, the
            // relations and constraints are active for the rest of the program.
            viewManagerSettings.EndInit();
        }

        /// <summary>
        /// Установить окно для монитора
        /// </summary>
        /// <param name="mainform">окно</param>
        /// <param name="monitorNum">идентификатор монитора</param>
        public void SetMainFormForMonitor(Form mainform, int monitorNum)
        {
            // Only the first monitor with that ID gets the form. An unknown ID changes nothing.
            if (monitorList != null)
            {
                foreach (Monitor m in monitorList)
                {
                    if (m.MonitorID == monitorNum)
                    {
                        m.SetMainForm(mainform);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Добавить монитор в менеджер
        /// </summary>
        /// <param name="m">объект</param>
        private void AddMonitor(Monitor m)
        {
            // Если монитор с таким идентификатором уже существует, то не добавляем его
            foreach (Monitor monitor in monitorList)
            {
                // A monitor whose ID is already in the list is dropped without raising
                // MonitorCreated and without any subscriptions.
                if (monitor.MonitorID == m.MonitorID)
                {
                    return;
                }
            }

            // Handlers run before the monitor is in monitorList and before the manager listens to
            // its events. GetMonitorList therefore does not yet contain it inside a handler.
            OnMonitorCreated(m);

            monitorList.Add(m);
            // These subscriptions connect each monitor to the manager: panel selection across
            // monitors, view-list changes that are re-raised, and camera selection.
            m.ViewSelected += Monitor_ViewSelected;
            m.CurViewListChanged += Monitor_CurViewListChanged;
            m.SelectedCameraChanged += Monitor_SelectedCameraChanged;
        }

        /// <summary>
        /// Сменить  шаблон отображения определенного монитора
        /// </summary>
        /// <param name="monitorNum">идентификатор монитора</param>
        /// <param name="TemplateName">шаблон</param>
        public void ChangeViewList(int monitorNum, string TemplateName)
        {
            // Если от такого монитора существует
            Monitor monitor = monitorList?.FirstOrDefault(m => m.MonitorID == monitorNum);
            // An unknown ID, or a null monitor list, throws ViewListChangeException before the
            // profile update is queued.
            if (monitor != null)
            {
                monitor.SetViewListFromTemplate(TemplateName);
                // After the template change, the selected panel is picked again across all
                // monitors, because the old selection may no longer exist in the new layout.
                SelectAvailablePanel();
            }
            else
            {
                throw new ViewListChangeException(TemplateName, monitorNum);
            }

            // Profiles depend on how many panels each monitor shows, so a template change queues a
            // profile check.
            UpdateCurrentProfilesAsync();
        }

        #region Методы для работы с таблцей настроек камеры и монитора в группе
        /// <summary>
        /// Установить перечень камер на каждом мониторе в соответствии с группой по умолчанию.  
        /// </summary>
        /// <param name="setCurrConnectionToNull">если истина, то сбрасывать список камер, которые принадлежат данной группе, и переподключать. Иначе - переподключений не производим</param>
        /// <param name="setAllConnectionToNull">если истина, то сбрасывать список камер, которые принадлежат всем группам, и переподключать. Иначе - переподключений не производим</param>
        public void SetCameraMonitorSettings(bool setCurrConnectionToNull = false, bool setAllConnectionToNull = false)
        {
            DataTable cameraMonitorTable = viewManagerSettings.Tables[CameraMonitor];
            // Pending edits are written to the file before the monitors rebuild their view lists.
            // A write failure throws UpdateDBDataException out of this method before any monitor
            // has changed.
            SyncData();
            // The connection list is captured before the rebuild, so the comparison at the end can
            // tell whether the set of shown cameras changed.
            List<CamManager.CamConnection> oldConnectionList = GetConnectionList();
            List<int> monitorId = new List<int>();

            foreach (Monitor m in monitorList)
            {
                // The two flags are passed to every existing monitor, each one deciding which
                // connections to reset and reconnect.
                m.CheckCamerasOnViewList(setCurrConnectionToNull, setAllConnectionToNull);
                monitorId.Add(m.MonitorID);
            }

            // Runs only after SetCurrentGroup saw a user-grid template. The flag is cleared so the
            // next call does not repeat the check.
            if (checkUserGrid)
            {
                CheckUGTemplate();
                checkUserGrid = false;
            }

            // A monitor ID that appears in CameraMonitor but has no Monitor object yet is created
            // on demand with its own SecondMainForm. One whose screen is gone is left out, as a
            // start leaves it out.
            foreach (DataRow row in cameraMonitorTable.Rows)
            {
                if (row.RowState != DataRowState.Deleted)
                {
                    // The MonitorID doubles as the screen index for GetScreenFromIndex.
                    if (!monitorId.Contains(Convert.ToInt32(row["MonitorID"])) && ToolsClass.GetScreenFromIndex(Convert.ToInt32(row["MonitorID"])) != null)
                    {
                        var mon = new Monitor(Convert.ToInt32(row["MonitorID"]));
                        AddMonitor(mon);
                        monitorId.Add(mon.MonitorID);

                        mon.LoadSettings();
                        mon.SetMainForm(new SecondMainForm(Convert.ToInt32(row["MonitorID"])));

                        // Monitors created here get CheckCamerasOnViewList with its default
                        // arguments, not the flags passed to this method.
                        mon.CheckCamerasOnViewList();
                    }
                }
            }

            SelectAvailablePanel();
            List<CamManager.CamConnection> newConnectionList = GetConnectionList();

            // Compared as sets, so a change in order alone does not raise
            // DisplayedConnectionListChanged.
            if (!CompareConList(oldConnectionList, newConnectionList))
            {
                OnDisplayedConnectionListChanged(oldConnectionList, newConnectionList);
            }

            UpdateCurrentProfilesAsync();
        }

        /// <summary>
        /// Нахождение первого найденного активной камеры на мониторах, если в текущем шаблоне при смене группы этих камер нет
        /// и установка выбранной камеры. 
        /// Если ни одна камера в группе не содержится то выбираеться первая камера из обзора. 
        /// </summary>
        private void SelectAvailablePanel()
        {
            // The first pass keeps the selected view of the last visible monitor, in list order,
            // whose selected panel has a connection. It also clears multi-selection on every
            // visible monitor.
            IAMView selectedView = null;

            foreach (Monitor m in monitorList)
            {
                // A later monitor overwrites an earlier one. For example, if monitors 0 and 1 both
                // have connected selected views, monitor 1's view is kept.
                if ((m.Visible) && (m.CurrentViewList.SelectedView != null) && (m.CurrentViewList.SelectedView.Connection != null))
                {
                    selectedView = m.CurrentViewList.SelectedView;
                }

                if (m.Visible)
                {
                    m.ClearMultiSelect();
                }
            }

            // Set by the second pass, which stops at the first visible monitor with views where a
            // panel could be selected.
            bool isViewSelected = false;

            foreach (Monitor m in monitorList)
            {
                if (m.Visible && m.CurrentViewList.Views != null && m.CurrentViewList.Views.Count > 0)
                {
                    // Views are compared by reference. For example, if the kept view sits at index
                    // 2 on monitor 1 and is not on monitor 0, monitor 1 gets SelectPanel(2).
                    if (selectedView != null)
                    {
                        for (int j = 0; j < m.CurrentViewList.Views.Count; j++)
                        {
                            if (m.CurrentViewList.Views[j] == selectedView)
                            {
                                m.CurrentViewList.SelectPanel(j);
                                isViewSelected = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // With no kept view, the first panel that has a connection is selected.
                        for (int j = 0; j < m.CurrentViewList.Views.Count; j++)
                        {
                            if (m.CurrentViewList.Views[j].Connection != null)
                            {
                                m.CurrentViewList.SelectPanel(j);
                                isViewSelected = true;
                                break;
                            }
                        }
                    }

                    if (isViewSelected)
                    {
                        break;
                    }
                }
            }

            // Fallback: when nothing could be selected, panel 0 of the first visible monitor is
            // selected, even if it has no camera.
            if (!isViewSelected)
            {
                foreach (Monitor m in monitorList)
                {
                    if (m.Visible)
                    {
                        m.CurrentViewList.SelectPanel(0);
                        return;
                    }
                }
            }
        }

        private List<CamManager.CamConnection> GetConnectionList()
        {
            // Collects the connections of every monitor, in first-seen order. Contains uses the
            // connection's Equals, so a camera shown on two monitors appears once.
            List<CamManager.CamConnection> conList = new List<CamManager.CamConnection>();

            foreach (Monitor m in monitorList)
            {
                foreach (CamManager.CamConnection connection in m.GetConnectionList())
                {
                    if (!conList.Contains(connection))
                    {
                        conList.Add(connection);
                    }
                }
            }

            return conList;
        }

        private bool CompareConList(List<CamManager.CamConnection> left, List<CamManager.CamConnection> right)
        {
            // Two nulls are equal, and one null alone is not.
            if (left == null || right == null)
                return object.Equals(left, right);

            if (left.Count == 0 && right.Count == 0)
            {
                return true;
            }

            if (left.Count == 0 || right.Count == 0)
            {
                return false;
            }

            // Equal counts plus every left item being in right means equal sets, because the lists
            // built by GetConnectionList have no duplicates. For example, [A, B] and [B, A]
            // compare equal, while [A, B] and [A, C] do not.
            if (left.Count != right.Count)
            {
                return false;
            }

            foreach (CamManager.CamConnection con in left)
            {
                if (!right.Contains(con))
                {
                    return false;
                }
            }

            return true;
        }
        #endregion
        #region Работа с таблицами
        /// <summary>
        /// Таблица камер
        /// </summary>
        /// <returns></returns>
        public DataTable GetCameraSettings()
        {
            // The first call finds the table by name and caches its index. Later calls use the
            // cached index and no longer check the name.
            if (cameraTableIndex == -1)
            {
                for (int i = 0; i < viewManagerSettings.Tables.Count; i++)
                {
                    if (viewManagerSettings.Tables[i].TableName == "Camera")
                    {
                        cameraTableIndex = i;
                        return viewManagerSettings.Tables[i];
                    }
                }

                // Reached only when no table is called "Camera". The name lookup then returns null
                // and the cache stays -1.
                return viewManagerSettings.Tables["Camera"];
            }

            return viewManagerSettings.Tables[cameraTableIndex];
        }

        /// <summary>
        /// Добавить к таблице поле
        /// </summary>
        /// <param name="tableName">имя таблицы</param>
        /// <param name="columName">имя колонки</param>
        /// <param name="columType">тип колонки</param>
        public void AddTableColumn(string tableName, string columName, Type columType)
        {
            DataTable table = viewManagerSettings.Tables[tableName];

            lock (table)
            {
                // An existing column name, matched without regard to case, leaves the table
                // unchanged. Otherwise a column of the given type is added, holding DBNull in
                // existing rows.
                if (!table.Columns.Contains(columName))
                {
                    DataColumn coll = new DataColumn(columName, columType);
                    table.Columns.Add(coll);
                }
            }
        }
        /// <summary>
        /// Поиск в таблице записи по условию
        /// </summary>
        /// <param name="tableName">table name</param>
        /// <param name="filterExpression">expression</param>
        /// <returns>true or false</returns>
        public bool FindTableRow(string tableName, string filterExpression)
        {
            var table = viewManagerSettings.Tables[tableName];
            lock (table)
            {
                // An unknown table name gives a null table, and lock on null throws
                // ArgumentNullException.
                return table.Any(filterExpression);
            }
        }

        /// <summary>
        /// Получить строку, соотвествующую заданному условию
        /// </summary>
        /// <param name="tableName">имя таблицы</param>
        /// <param name="filterExpression">фильтр</param>
        /// <returns>row</returns>
        public DataRow GetTableRow(string tableName, string filterExpression)
        {
            var table = viewManagerSettings.Tables[tableName];
            lock (table)
            {
                // Select skips Deleted rows. The first match in table order is returned, or null
                // when nothing matches.
                return table.Select(filterExpression).FirstOrDefault();
            }
        }

        /// <summary>
        /// Получить строки, соотвествующие заданному условию
        /// </summary>
        /// <param name="tableName">имя таблицы</param>
        /// <param name="filterExpression">фильтр</param>
        /// <returns>rows</returns>
        public DataRow[] GetTableRows(string tableName, string filterExpression)
        {
            var table = viewManagerSettings.Tables[tableName];
            lock (table)
            {
                // An empty filter returns every current row. Both branches leave out Deleted rows.
                if ((filterExpression) == "")
                {
                    return table.Select("", "", DataViewRowState.CurrentRows);
                }
                else
                {
                    return table.Select(filterExpression);
                }
            }
        }

        /// <summary>
        /// Добавить строку в указанную таблицу и вернуть новую строку
        /// </summary>
        /// <param name="tableName">имя таблицы</param>
        /// <param name="DataAdding">делагат, используемый для внесения данных в новую строку</param>
        /// <returns>Новая строка</returns>
        public DataRow AddTableRow(string tableName, System.Action<DataRow> DataAdding)
        {
            var table = viewManagerSettings.Tables[tableName];
            lock (table)
            {
                // The delegate fills the row before it is added, so constraints check the complete
                // row once. If the delegate throws, the table stays unchanged.
                var row = table.NewRow();

                if (DataAdding != null)
                    DataAdding(row);

                table.Rows.Add(row);
                return row;
            }
        }

        /// <summary>
        /// Добавить новую строку в указанную таблицу
        /// </summary>
        /// <param name="tableName">имя таблицы</param>
        /// <param name="newRow">новая строка</param>
        public void AddTableRow(string tableName, params object[] newRow)
        {
            var table = viewManagerSettings.Tables[tableName];
            lock (table)
            {
                // Values are taken by column position. For CameraGroup, for example, the call is
                // (groupID, cameraID). Constraint violations throw from Rows.Add.
                table.Rows.Add(newRow);
            }
        }

        /// <summary>
        /// Изменить строку
        /// </summary>
        /// <param name="row">строка</param>
        /// <param name="action">делегат, используемый для внесения изменений в строку</param>
        public void EditTableRow(DataRow row, System.Action<DataRow> action)
        {
            // The edit runs under the row's table lock, which is the lock the other table helpers
            // take.
            lock (row.Table)
            {
                action(row);
            }
        }

        /// <summary>
        /// Удалить строку из таблицы по условию
        /// </summary>
        /// <param name="tableName">имя таблицы</param>
        /// <param name="filterExpression">условие поиска</param>
        public bool DeleteTableRow(string tableName, string filterExpression)
        {
            bool result = false;
            DataTable table = viewManagerSettings.Tables[tableName];
            if (table != null)
            {
                lock (table)
                {
                    // GetTableRow takes the same lock again. Monitor locks are re-entrant on one
                    // thread, so this nesting does not block.
                    DataRow row = this.GetTableRow(tableName, filterExpression);
                    result = row != null;

                    // Delete removes an Added row outright. Any other row is marked Deleted, so
                    // SyncData deletes it from the file, and the cascade rules remove its child
                    // rows.
                    if (result)
                        row.Delete();
                }
            }
            return result;
        }

        /// <summary>
        /// Удалить строку из таблицы
        /// </summary>
        /// <param name="row">строка</param>
        public void DeleteTableRow(DataRow row)
        {
            // The table is checked by name, not by identity. A row from another DataSet's table
            // with the same name is also deleted.
            if (viewManagerSettings.Tables.Contains(row.Table.TableName))
            {
                lock (row.Table)
                {
                    row.Delete();
                }
            }
        }

        /// <summary>
        /// Удалить из таблицы все строки, кроме заданных
        /// </summary>
        /// <param name="rowsList">строки, которые остаются в таблице</param>
        public void DeleteTableRows(List<DataRow> rowsList)
        {
            // An empty list returns without deleting anything. The table is taken from the first
            // kept row, so all kept rows are expected to come from that table.
            if (rowsList.Count == 0)
                return;

            DataTable table = rowsList[0].Table;
            lock (table)
            {
                // Rows already marked Deleted are skipped, because reading their ItemArray would
                // throw.
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    //Ignore existing row was deleted. Since 10.07.09
                    if (table.Rows[i].RowState != DataRowState.Deleted)
                    {
                        bool isDelete = false;
                        foreach (var delRow in rowsList)
                        {
                            int rowLength = delRow.ItemArray.Count();
                            int updItemCount = 0;
                            for (int j = 0; j < rowLength; j++)
                            {
                                // Fields are compared by their string forms. For example, a kept
                                // row (0, 7, 42) matches a table row (0, 7, 42), while a row (0,
                                // 7, 43) is deleted.
                                if (table.Rows[i].ItemArray[j].ToString() == delRow.ItemArray[j].ToString())
                                {
                                    updItemCount++;
                                }
                            }

                            // A row is kept only when every field, up to the kept row's field
                            // count, matches some kept row.
                            isDelete = rowLength == updItemCount;

                            if (isDelete)
                            {
                                break;
                            }
                        }

                        if (!isDelete)
                        {
                            table.Rows[i].Delete();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Удалить строки из таблицы по условию
        /// </summary>
        /// <param name="tableName">имя таблицы</param>
        /// <param name="filterExpression">условие поиска</param>
        public bool DeleteTableRows(string tableName, string filterExpression)
        {
            bool result = false;
            // Returns true when at least one row was newly marked Deleted. Rows that were already
            // deleted are skipped.
            lock (viewManagerSettings.Tables[tableName])
            {
                foreach (DataRow row in this.GetTableRows(tableName, filterExpression))
                {
                    if (row.RowState != DataRowState.Deleted)
                    {
                        row.Delete();
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Получить количество строк в таблице
        /// </summary>
        /// <param name="tableName">имя таблицы</param>
        /// <returns>количество строк</returns>
        public int GetTableRowsNumber(string tableName)
        {
            var table = viewManagerSettings.Tables[tableName];
            int count;
            lock (table)
            {
                    // Counts only current rows, so rows deleted but not yet synced are excluded.
                    count = table.Select("", "", DataViewRowState.CurrentRows).Count();
            }
            return count;
        }

        /// <summary>
        /// Получить DataView для таблицы
        /// </summary>
        /// <param name="tableName">имя таблицы</param>
        /// <returns>вернет DataView</returns>
        public DataView GetDataViewForTable(string tableName)
        {
            DataTable table = viewManagerSettings.Tables[tableName];

            if (table != null)
            {
                // A new view is returned on every call, with the default CurrentRows filter. An
                // unknown table gives null.
                return new DataView(table);
            }

            return null;
        }

        /// <summary>
        /// Сбросить изменения в таблице с момента последнего принятия измененний
        /// </summary>
        /// <param name="tableName">имя таблицы</param>
        public void RejectTableChanges(string tableName)
        {
            DataTable table = viewManagerSettings.Tables[tableName];
            if (table == null)
            {
                return;
            }

            lock (table)
            {
                // Undoes every change since the table's last AcceptChanges, which SyncData calls
                // after a successful write. Added rows are removed and Deleted rows are restored.
                // The cascading accept/reject rule also carries this to child rows through the
                // foreign keys.
                table.RejectChanges();
            }
        }

        #endregion
        #region Методы для работы с конкретными таблицами
        /// <summary>
        /// Получить таблицу шаблонов 
        /// </summary>
        /// <returns>таблица шаблонов</returns>
        public DataTable GetMonitorViewSettings()
        {
            return viewManagerSettings.Tables["MonitorView"];
        }

        /// <summary>
        /// Получить таблицу связывающую камеры и шаблоны отображения 
        /// </summary>
        /// <returns>таблица шаблонов</returns>
        public DataTable GetCameraMonitorViewSettings()
        {
            return viewManagerSettings.Tables["CameraMonitorView"];
        }

        /// <summary>
        /// Проверяет на нужно ли устанавливать пользовательский шаблон отображения
        /// </summary>
        public void CheckUGTemplate()
        {
            foreach (Monitor m in this.GetMonitorList)
            {
                if (m.Visible && m.CurrentViewList != null)
                {
                    // Any template name containing "UG" is treated as a user grid here, while
                    // SetCurrentGroup tests only names that start with "UG".
                    if (m.CurrentViewList.Template.Name.IndexOf("UG") != -1)
                    {
                        string userGridViewTemplateName = this.GetUserViewTemplateName(this.GetCurrentGroupID(), m.MonitorID);

                        // When the current group has no user grid for this monitor, a single-panel
                        // template is used instead. The wide variant is chosen for wide monitors.
                        if (userGridViewTemplateName == string.Empty)
                        {
                            if (m.isWide)
                            {
                                this.ChangeViewList(m.MonitorID, "VT1x1Wide");
                            }
                            else
                            {
                                this.ChangeViewList(m.MonitorID, "VT1x1");
                            }
                        }
                        else
                        {
                            // Removes the first cached view list whose template name contains the
                            // user template name, so LoadViewList builds it fresh for the new
                            // group.
                            foreach (var viewList in m.GetViewListPool)
                            {
                                if (viewList.Template.Name.IndexOf(userGridViewTemplateName) != -1)
                                {
                                    m.GetViewListPool.Remove(viewList);
                                    break;
                                }
                            }

                            m.LoadViewList(userGridViewTemplateName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Получить название пользовательского шаблона 
        /// </summary>
        /// <param name="groupId">ID выбранной группы</param>
        /// <param name="monitorId">ID выбранного монитора</param>
        /// <returns>Имя пользовательского шаблона</returns>
        public string GetUserViewTemplateName(int groupId, int monitorId)
        {
            string result = string.Empty;
            // The numbers are quoted, for example "GroupID = '42' and MonitorID = '0'". The
            // expression engine converts the literals to the column types.
            DataRow row =
                instance.GetTableRow("UserGrid",
                    string.Format("GroupID = '{0}' and MonitorID = '{1}'", groupId, monitorId));

            if (row != null)
            {
                DataRow user =
                    instance.GetTableRow("ViewTemplate",
                        "ViewTemplateId = " + row["ViewTemplateId"].ToString());

                if (user != null)
                {
                    return user["ViewTemplateName"].ToString();
                }
            }

            // Returns an empty string when there is no UserGrid row, or when its template ID is
            // missing from ViewTemplate.
            return result;
        }

        /// <summary>
        /// Таблица настроек мониторов.
        /// </summary>
        /// <returns>таблица настроек мониторов</returns>
        public DataTable GetMonitorSettings()
        {
            return viewManagerSettings.Tables["Monitor"];
        }

        /// <summary>
        /// Получить идентификатор текущего монитора
        /// </summary>
        /// <returns>идентификатор текущего монитора</returns>
        public int GetCurrentMonitorID()
        {
            int monitorID = -1;
            // Takes the first Monitor row with Visible = 1 in table order, or -1 when none is
            // visible.
            DataRow[] rows = GetMonitorSettings().Select("Visible = 1");
            if (rows.Length != 0)
                monitorID = Convert.ToInt32(rows[0]["MonitorID"]);

            return monitorID;
        }

        /// <summary>
        /// Получить идентификатор текущей группы
        /// </summary>
        /// <returns>идентификатор текущей групы</returns>
        public int GetCurrentGroupID()
        {
            return this.GetGroupID("IsSelected = 1");
        }

        /// <summary>
        /// Получить идентификатор текущей группы по ее имени
        /// </summary>
        /// <param name="groupName">имя группы</param>
        /// <returns>идентификатор текущей групы</returns>
        public int GetGroupIDByName(string groupName)
        {
            // A null name is treated as empty, and apostrophes are doubled so that a'b becomes
            // 'a''b' in the filter.
            return GetGroupID("GroupName = '" + (groupName ?? string.Empty).Replace("'", "''") + "'");
        }

        /// <summary>
        /// Получить идентификатор группы согласно заданному условию
        /// </summary>
        /// <param name="selectionRule">условие</param>
        /// <returns>идентификатор группы. Если записей по заданному условию несколько, вернет первуый идентификатор</returns>
        private int GetGroupID(string selectionRule)
        {
            int groupID = -1;

            // Returns the first matching group, or -1 when nothing matches. Callers such as
            // SetCurrentGroup use -1 as "not found".
            var rows = viewManagerSettings.Tables["Groups"].Select(selectionRule);
            if (rows.Length != 0)
                groupID = Convert.ToInt32(rows[0]["GroupID"]);

            return groupID;
        }

        /// <summary>
        /// Получить имя группы согласно ID камеры
        /// </summary>
        /// <param name="id">ID камеры</param>
        /// <returns>имя группы, с которой ассоциированна камера</returns>
        public string GetGroupNameByCameraId(int id)
        {
            string groupName = string.Empty;

            // The parameter is reused. A camera with a CameraGroup row switches id to that row's
            // GroupID. For example, camera 7 in group 42 gives the name of group 42.
            var rows = viewManagerSettings.Tables["CameraGroup"]
                .Select("CameraID = '" + id.ToString() + "'");
            if (rows.Length != 0)
                id = Convert.ToInt32(rows[0]["GroupID"]);

            // A camera with no CameraGroup row keeps its own ID here, so Groups is searched for a
            // group with that number. An empty string is returned when none exists.
            rows = viewManagerSettings.Tables["Groups"].Select("GroupID = '" + id.ToString() + "'");
            if (rows.Length != 0)
                groupName = Convert.ToString(rows[0]["GroupName"]);

            return groupName;
        }

        /// <summary>
        /// Получить ID группы для заданной камеры
        /// </summary>
        /// <param name="camId">ID камеры</param>
        /// <returns>идентификатор группы</returns>
        public int GetGroupIdByCameraId(int camId)
        {
            DataTable cameraGroup = viewManagerSettings.Tables["CameraGroup"];
            int groupId = 0;

            DataRow[] rows = cameraGroup.Select("CameraID = '" + camId.ToString() + "'");
            // Column 0 is GroupID in CheckDB's CameraGroup order. With no match the result is 0,
            // not the -1 used by GetGroupID, and with several matches the first row wins.
            if (rows.Length != 0)
                groupId = Convert.ToInt32(rows[0][0]);

            return groupId;
        }

        /// <summary>
        /// Получить имя текущей группы
        /// </summary>
        /// <returns>имя текущей группы</returns>
        public string GetCurrentGroupName()
        {
            string groupName = null;

            DataRow[] rows = viewManagerSettings.Tables["Groups"].Select("IsSelected = 1");
            if (rows.Length != 0)
                groupName = Convert.ToString(rows[0]["GroupName"]);

            return groupName;
        }

        /// <summary>
        /// Сравнить имена группы на основе
        /// </summary>
        /// <param name="name1">Имя группы1</param>
        /// <param name="name2">Имя группы2</param>
        /// <returns>индекс сравнения</returns>
        public static int CompareGroupsNames(string name1, string name2)
        {
            int result = 0;

            // Names that both start with "Group" followed by an integer are compared by number.
            // For example, "Group2" and "Group10" become "02" and "10" after padding, so Group2
            // sorts first.
            if (name1.IndexOf("Group") == 0 && name2.IndexOf("Group") == 0)
            {
                int num1, num2;

                // Replace removes every "Group" in the name, not only the prefix.
                string sNum1 = name1.Replace("Group", "");
                string sNum2 = name2.Replace("Group", "");

                if (Int32.TryParse(sNum1, out num1) && Int32.TryParse(sNum2, out num2))
                {
                    if (num1 == num2)
                    {
                        // Equal numbers with different text lengths put the longer text first. For
                        // example, "Group02" compared with "Group2" gives -1.
                        if (sNum1.Length > sNum2.Length)
                        {
                            result = -1;
                        }
                        else if (sNum1.Length < sNum2.Length)
                        {
                            result = 1;
                        }
                        else
                        {
                            result = 0;
                        }
                    }
                    else
                    {
                        // The shorter number is padded with zeros so that comparing strings gives
                        // numeric order for non-negative values.
                        if (sNum1.Length > sNum2.Length)
                        {
                            sNum2 = sNum2.PadLeft(sNum1.Length, '0');
                        }
                        else if (sNum1.Length < sNum2.Length)
                        {
                            sNum1 = sNum1.PadLeft(sNum2.Length, '0');
                        }

                        result = (sNum1.CompareTo(sNum2));
                    }
                }
                else
                {
                    // If either suffix is not an integer, the full names are compared as ordinary
                    // strings, for example "GroupA" with "Group1".
                    result = (name1.CompareTo(name2));
                }
            }
            else
            {
                result = (name1.CompareTo(name2));
            }

            return result;
        }

        /// <summary>
        /// Получить список ID всех камер в выбранной группе
        /// </summary>
        /// <param name="groupID">идентификатор группы</param>
        /// <returns>список идентификаторов камер, которые ассоциированы с группой</returns>
        public List<int> GetCamerasIDsByGroup(int groupID)
        {
            List<int> camerasID = new List<int>();

            DataView newDV = new DataView(viewManagerSettings.Tables["CameraGroup"]);
            // The DataView filter leaves out deleted rows. An unknown group name gives -1 here and
            // so an empty list.
            newDV.RowFilter = "GroupID = " + groupID.ToString();

            for (int i = 0; i < newDV.Count; i++)
            {
                // The unboxing cast needs CameraID to be stored as Int32; any other numeric type
                // throws InvalidCastException.
                camerasID.Add((int)newDV[i]["CameraID"]);
            }
            return camerasID;
        }

        /// <summary>
        /// Получить список ID всех камер в выбранной группе
        /// </summary>
        /// <param name="groupName">имя группы</param>
        /// <returns>список идентификаторов камер, которые ассоциированы группой с именем groupName</returns>
        public List<int> GetCamerasIDsByGroup(string groupName)
        {
            return GetCamerasIDsByGroup(GetGroupIDByName(groupName));
        }

        /// <summary>
        /// Установить текущую группу по ее имени
        /// </summary>
        /// <param name="groupName">имя группы</param>
        public void SetCurrentGroup(string groupName)
        {
            // An unknown name yields -1, which the overload below ignores.
            this.SetCurrentGroup(this.GetGroupIDByName(groupName));
        }

        /// <summary>
        /// Установить текущую группу по ее идентификатору
        /// </summary>
        /// <param name="groupID">идентификатор группы</param>
        public void SetCurrentGroup(int groupID)
        {
            // -1 means "not found" and leaves the selection unchanged. Any other ID is applied
            // even if no group has it, and the loop below then clears the current selection
            // without setting a new one.
            if (groupID == -1)
            {
                return;
            }


            DataTable groupsGroup = viewManagerSettings.Tables["Groups"];
            // Walks the table's shared DefaultView and writes through it. Only rows visible in
            // that view are considered, so a filter set on DefaultView elsewhere affects which
            // groups are changed.
            for (int i = 0; i < groupsGroup.DefaultView.Count; i++)
            {
                if (Convert.ToInt32(groupsGroup.DefaultView[i]["GroupID"]) == groupID)
                {
                    groupsGroup.DefaultView[i]["IsSelected"] = 1;
                }
                else if (Convert.ToInt32(groupsGroup.DefaultView[i]["IsSelected"]) == 1)
                {
                    // Records the group being deselected. If the target was already selected,
                    // previousGroupId keeps its old value.
                    previousGroupId = Convert.ToInt32(groupsGroup.DefaultView[i]["GroupID"]);
                    groupsGroup.DefaultView[i]["IsSelected"] = 0;
                }
            }

            // Only in-memory rows change here. SetCameraMonitorSettings, which starts with
            // SyncData, writes them and rebuilds the views, and it also consumes this flag.
            checkUserGrid = monitorList.Any(m => m.CurrentViewList.Template.Name.StartsWith("UG"));
        }

        /// <summary>
        /// The group that was current before the last SetCurrentGroup, or 0 when none is recorded
        /// or after it has been consumed.
        /// </summary>
        private int previousGroupId;

        public int GetPreviousGroupId(int monitorId)
        {
            var result = previousGroupId;

            // Cleared only when asked for the last list position. For example, with two monitors,
            // a call for 0 returns the ID and keeps it, and a call for 1 returns it and resets it
            // to 0.
            if (previousGroupId != 0 && monitorList.Count == monitorId + 1)
                previousGroupId = 0;

            return result;
        }

        public void FullScreenModeSet(int monitorID)
        {
            // Calls FullScreenModeSet on each monitor with this ID. An unknown ID does nothing.
            foreach (var monitor in this.monitorList)
                if (monitor.MonitorID == monitorID)
                    monitor.FullScreenModeSet();
        }

        /// <summary>
        /// Установить полноэкранный режим на мониторе
        /// </summary>
        /// <param name="fullScreenOn">Если True, то полноэнранный режим задействуется, в противном случае - отпадает</param>
        public void FullScreenModeSet(bool fullScreenOn)
        {
            // Monitors already in the requested mode are left alone. Only those whose
            // FullScreenMode differs get the call.
            foreach (var monitor in this.monitorList)
                if (monitor.FullScreenMode != fullScreenOn)
                    monitor.FullScreenModeSet();
        }

        /// <summary>
        /// Получить уникальный список камер, задействованных на всех мониторах.
        /// </summary>
        /// <returns>список камер</returns>
        public List<CamManager.CamConnection> GetDisplayedConnectionList()
        {
            List<CamManager.CamConnection> rez = new List<CamManager.CamConnection>();
            DataTable cameraMonitor = viewManagerSettings.Tables["CameraMonitor"];

            // All CameraMonitor rows across every group are read here, except rows marked
            // Deleted. Cameras with no connection in the pool are left out.
            foreach (DataRow row in cameraMonitor.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;
                // The pool lookup turns each camera ID into its connection. IDs without one give
                // null and are skipped, and cameras listed on several monitors or groups are kept
                // once.
                CamManager.CamConnection con = CamManager.CamConnectionPool.instance.GetConnectionForCamera(Convert.ToInt32(row["CameraID"]));
                if (con != null && !rez.Contains(con))
                {
                    rez.Add(con);
                }
            }

            return rez;
        }

        /// <summary>
        /// Получить уникальный список камер, для определенной группы
        /// </summary>
        /// <param name="groupName">имя группы</param>
        /// <returns>список камер</returns>
        public List<CamManager.CamConnection> GetDisplayedConnectionList(string groupName)
        {
            List<CamManager.CamConnection> rez = new List<CamManager.CamConnection>();
            DataTable cameraMonitor = viewManagerSettings.Tables["CameraMonitor"];

            // An unknown group name gives -1, which no row matches, so the result is empty.
            int groupId = GetGroupIDByName(groupName);

            foreach (DataRow row in cameraMonitor.Rows)
            {
                if (row.RowState != DataRowState.Deleted && Convert.ToInt32(row["GroupID"]) == groupId)
                {
                    CamManager.CamConnection con = CamManager.CamConnectionPool.instance.GetConnectionForCamera(Convert.ToInt32(row["CameraID"]));
                    if (con != null && !rez.Contains(con))
                    {
                        rez.Add(con);
                    }
                }
            }

            return rez;
        }

        /// <summary>
        /// Получить список камер для группы
        /// </summary>
        /// <param name="groupName">имя группы</param>
        /// <returns>список камер</returns>
        public List<IAMCamera> GetGroupCamerasList(string groupName)
        {
            List<IAMCamera> rez = new List<IAMCamera>();
            DataTable cameraGroup = viewManagerSettings.Tables["CameraGroup"];

            int groupId = GetGroupIDByName(groupName);

            foreach (DataRow row in cameraGroup.Rows)
            {
                if (row.RowState != DataRowState.Deleted && Convert.ToInt32(row["GroupID"]) == groupId)
                {
                    CamManager.CamConnection con = CamManager.CamConnectionPool.instance.GetConnectionForCamera(Convert.ToInt32(row["CameraID"]));
                    // Returns cameras rather than connections, each once. Cameras without a
                    // connection in the pool are left out.
                    if (con != null && !rez.Contains(con.Camera))
                    {
                        rez.Add(con.Camera);
                    }
                }
            }

            return rez;
        }
        #endregion

        /// <summary>
        /// Получить уникальный список камер текуших панелей
        /// </summary>
        /// <returns>список камер</returns>
        public List<CamManager.CamConnection> GetCurViewConnectionList()
        {
            // Built from what the monitors' current panels show, unlike
            // GetDisplayedConnectionList, which reads the CameraMonitor table.
            List<CamManager.CamConnection> rez = new List<CamManager.CamConnection>();

            foreach (Monitor m in monitorList)
            {
                foreach (CamManager.CamConnection connection in m.GetCurViewConnectionList())
                {
                    if (!rez.Contains(connection))
                    {
                        rez.Add(connection);
                    }
                }
            }

            return rez;
        }

        /// <summary>
        /// Получить список всех панелей заданной камии на всех мониторах
        /// </summary>
        /// <param name="camera">камера</param>
        /// <returns>список панелей</returns>
        public List<IAMView> GetAllViewForCam(IAMCamera camera)
        {
            var views = new List<IAMView>();

            foreach (Monitor m in this.monitorList)
            {
                // Views are appended monitor by monitor without removing duplicates.
                views.AddRange(m.GetAllViewForCam(camera));
            }

            return views;
        }

        public void ToTray(System.Windows.Forms.Form f, MinimizeModConnectionParam mod)
        {
            switch (mod)
            {
                case MinimizeModConnectionParam.CloseVideoStream:
                    {
                        // Only connections shown on no other monitor are affected. Each close runs
                        // on its own task and is not awaited, so this returns before the streams
                        // are closed. The form must belong to a monitor, because a null list from
                        // GetUniqueConnectionsOnMonitor cannot be iterated.
                        this.GetUniqueConnectionsOnMonitor(f).ForEach((con) => { System.Threading.Tasks.Task.Factory.StartNew(() => con.Camera.CloseVideoStream()); });
                        break;
                    }
                case MinimizeModConnectionParam.Disconnect:
                    {
                        // Same as closing the stream, but each camera is disconnected on its own
                        // task.
                        this.GetUniqueConnectionsOnMonitor(f).ForEach((con) => { System.Threading.Tasks.Task.Factory.StartNew(() => con.Camera.Disconnect()); });
                        break;
                    }
                case MinimizeModConnectionParam.Nothing:
                    {
                        // Streams stay open and are flagged not to close, and only this form stops
                        // drawing video.
                        this.GetUniqueConnectionsOnMonitor(f).ForEach((con) => { con.DoNotCloseVideoStream = true; });
                        this.SetFormDisplayVideoState(f, false);
                        break;
                    }
                default:
                    break;
            }
        }

        public void FromTray(System.Windows.Forms.Form f, MinimizeModConnectionParam mod)
        {
            switch (mod)
            {
                case MinimizeModConnectionParam.CloseVideoStream:
                case MinimizeModConnectionParam.Disconnect:
                    {
                        // Reconnects on the calling thread, one camera at a time, each with its
                        // connection's default timeout. Cameras the user disconnected are skipped.
                        this.GetUniqueConnectionsOnMonitor(f).ForEach
                        (
                            (con) =>
                            {
                                if (!con.Camera.UserDisconnectedFlag)
                                {
                                    con.Camera.GetVideoStreamWithConnect(con.DefaultConnectionTimeOut);
                                }
                            }
                        );
                        break;
                    }
                case MinimizeModConnectionParam.Nothing:
                    {
                        // Turns video drawing back on for the form. SetFormDisplayVideoState does
                        // this on a background task.
                        this.SetFormDisplayVideoState(f, true);
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Получить список камер, задействованных в группе панелей монитора
        /// </summary>
        /// <param name="form">обрабатываемый монитор</param>
        /// <returns>список камер, задействоанных в группе панелей</returns>
        public List<CamManager.CamConnection> GetAllDevicesDisplayedOnMonitor(System.Windows.Forms.Form form)
        {
            ViewList vl = null;
            List<CamManager.CamConnection> conList = new List<CamManager.CamConnection>();

            // The first monitor whose form matches and which has a current view list is used.
            // Connections are listed per panel, so a camera in two panels appears twice. A form
            // with no such monitor gives null.
            foreach (var m in monitorList)
                if (m.MonitorForm == form && m.CurrentViewList != null)
                {
                    vl = m.CurrentViewList;
                    break;
                }

            if (vl == null)
                return null;

            foreach (IAMView panel in vl.Views)
            {
                if (panel.Connection != null)
                {
                    conList.Add(panel.Connection);
                }
            }

            return conList;
        }

        /// <summary>
        /// Получить список уникальных камер, задействованных в группе панелей монитора
        /// </summary>
        /// <param name="form">обрабатываемый монитор</param>
        /// <returns>список  уникальных камер, задействованных в группе панелей</returns>
        public List<CamManager.CamConnection> GetUniqueConnectionsOnMonitor(System.Windows.Forms.Form form)
        {
            ViewList vl = null;
            List<CamManager.CamConnection> conList = new List<CamManager.CamConnection>();
            List<CamManager.CamConnection> outCon = new List<CamManager.CamConnection>();

            // Connections shown on every other monitor are collected into outCon, and the form's
            // own monitor supplies vl. The result holds the form's connections that no other
            // monitor shows. For example, with A and B here and B elsewhere, the result is [A].
            foreach (var m in monitorList)
                if (m.MonitorForm == form && m.CurrentViewList != null)
                {
                    vl = m.CurrentViewList;
                }
                else
                {
                    foreach (var view in m.CurrentViewList.Views)
                    {
                        if (view.Connection != null)
                            outCon.Add(view.Connection);
                    }
                }

            if (vl == null)
                return null;

            foreach (IAMView panel in vl.Views)
            {
                // Duplicates within the form's own monitor are not removed, so a camera in two of
                // its panels is listed twice.
                if (panel.Connection != null && !outCon.Contains(panel.Connection))
                {
                    conList.Add(panel.Connection);
                }
            }

            return conList;
        }

        /// <summary>
        /// Получить все параметры
        /// </summary>
        /// <returns>все параметры</returns>
        public DataSet GetAllSettings()
        {
            // Returns the live DataSet. Changes made through it skip the table locks taken by the
            // helper methods.
            return this.viewManagerSettings;
        }

        /// <summary>
        /// Обработчик события изменения настроек приложения
        /// </summary>
        private void AppEvents_AppSettingsChanged(object settings)
        {
            foreach (var m in this.monitorList)
            {
                // Passes the changed settings object to every monitor.
                m.ChangeViewListSettings(settings);
            }
        }

        /// <summary>
        /// Обработчик события изменения списка камер на мониторе
        /// </summary>
        private void Monitor_CurViewListChanged(int monitorNum, ViewList oldViewList, ViewList newViewList)
        {
            // The counts use null-conditional access, so a missing old or new view list logs as
            // empty instead of throwing.
            if (log.IsDebugEnabled)
            {
                log.DebugFormat(Messages.Log_CurViewListChanged, monitorNum, oldViewList?.Views?.Count, newViewList?.Views?.Count);
            }

            OnCurViewListChanged(monitorNum, oldViewList, newViewList);
            // The new list may change how many panels show a camera, which decides its profile, so
            // a profile check is queued.
            UpdateCurrentProfilesAsync();
        }

        /// <summary>
        /// Обработчик выбора панели на мониторе
        /// </summary>
        private void Monitor_ViewSelected(Monitor sender, IAMView selectedView)
        {
            // A selection on one monitor clears the selection on all others. A panel marked
            // SelectedForPlayback leads to ClearSelect on them; any other status leads to
            // ClearAllSelect.
            if (selectedView.Status == VideoPanelStatus.SelectedForPlayback)
            {
                foreach (Monitor monitor in monitorList)
                {
                    if (monitor != sender)
                    {
                        monitor.ClearSelect();
                    }
                }
            }
            else
            {
                foreach (Monitor monitor in monitorList)
                {
                    if (monitor != sender)
                    {
                        monitor.ClearAllSelect();
                    }
                }
            }
        }

        /// <summary>
        /// Обработчик изменения выбранной камеры на мониторе
        /// </summary>
        private void Monitor_SelectedCameraChanged(IAMCamera oldCam, IAMCamera newCam, CancelEventArgs args)
        {
            // The comparison is with the manager's stored camera, and the monitor's own previous
            // camera is not used. For example, with A stored, a report of B raises the event with
            // (A, B); a second report of B raises nothing once B is stored.
            if (newCam != this.oldCam)
            {
                OnSelectedCameraChanged(this.oldCam, newCam, args);

                // A cancelled change keeps the stored camera, so the same new camera raises the
                // event again the next time a monitor reports it.
                if (!args.Cancel)
                {
                    this.oldCam = newCam;
                }
            }
        }

        /// <summary>
        /// Получить признак того, что список камер переключается на заданном мониторе
        /// </summary>
        /// <param name="screen">screen</param>
        /// <returns>true or false</returns>
        public bool IsMonitorListSwittching(System.Windows.Forms.Screen screen)
        {
            bool result = false;
            if (monitorList.Count > 0)
            {
                // Returns false when there are no monitors or when no monitor is on that screen.
                result =
                    monitorList.FirstOrDefault(s => s.HardwareMonitor == screen)?.ViewListSwitching
                    ?? false;
            }

            return result;
        }

        /// <summary>
        /// Получить список камер для плейбэка
        /// </summary>
        /// <returns>cписок камер</returns>
        public List<IAMCamera> GetCamerasForPlayback()
        {
            List<IAMCamera> cams = new List<IAMCamera>();

            foreach (Monitor m in monitorList)
            {
                if (m.Visible)
                {
                    cams.AddRange(m.GetCamerasForPlayback());
                }
            }

            // When visible monitors offer no playback cameras, the current group's cameras are
            // used. Results from several monitors are not deduplicated.
            if (cams.Count == 0)
            {
                cams = GetGroupCamerasList(GetCurrentGroupName());
            }

            return cams;
        }

        /// <summary>
        /// Выставить разрешение для монитра
        /// </summary>
        /// <param name="resolution">разрешение</param>
        /// <param name="monitorID">идентификатор монитора</param>
        public void SetResolutionForMonitor(VideoResolution resolution, int monitorID)
        {
            // The ID is used as a list position, so it addresses the right monitor only while
            // monitors were added in ID order starting at 0. A position past the end is ignored.
            if (monitorList != null && monitorList.Count > monitorID)
            {
                monitorList[monitorID].SetResolution(resolution);
            }
        }

        /// <summary>
        /// Получить текущее разрешение для монитра
        /// </summary>
        /// <param name="monitorID">идентификатор монитора</param>
        /// <returns>разрешение</returns>
        public VideoResolution GetResolutionForMonitor(int monitorID)
        {
            if (monitorList != null && monitorList.Count > monitorID)
            {
                return monitorList[monitorID].Resolution;
            }

            // Out of range gives a default VideoResolution instead of throwing. The same applies
            // to GetNewResolutionForMonitor.
            return new VideoResolution();
        }

        /// <summary>
        /// Получить новое разрешение для монитра
        /// </summary>
        /// <param name="monitorID">идентификатор монитора</param>
        /// <returns>разрешение</returns>
        public VideoResolution GetNewResolutionForMonitor(int monitorID)
        {
            if (monitorList != null && monitorList.Count > monitorID)
            {
                return monitorList[monitorID].NewResolution;
            }

            return new VideoResolution();
        }

        /// <summary>
        /// Спрятать экраны у всех мониторов с идентификатором отличным от 0
        /// </summary>
        public void HideSecondForms()
        {
            foreach (Monitor m in monitorList)
            {
                // Only monitor 0's form stays as it is.
                if (m.MonitorID != 0)
                {
                    m.HideForm();
                }
            }
        }

        ///<summary>
        ///Одобрить или запретить себе получать кадры для заданного монитора
        ///</summary>
        public void SetFormDisplayVideoState(Form form, bool isVideoDisplayed)
        {
            // Applies the flag to the current view list of every monitor whose form matches.
            void ApplyDisplayVideoState()
            {
                foreach (Monitor m in monitorList)
                {
                    if (m.MonitorForm == form && m.CurrentViewList != null)
                    {
                        m.CurrentViewList.DisplayVideo = isVideoDisplayed;
                    }
                }
            }

            // Turning video on runs on a pool thread and returns at once. Turning it off runs
            // synchronously, so video drawing has already stopped when the call returns.
            if (isVideoDisplayed)
            {
                System.Threading.Tasks.Task.Run(() => ApplyDisplayVideoState());
                return;
            }

            ApplyDisplayVideoState();
        }

        /// <summary>
        /// Одобрить или запретить себе получать кадры для заданной камеры
        /// </summary>
        /// <param name="camera">камера</param>
        /// <param name="isVideoDisplayed">признак</param>
        public void SetCameraDisplayVideoState(IAMCamera camera, bool isVideoDisplayed)
        {
            foreach (Monitor m in monitorList)
            {
                if (m.CurrentViewList != null)
                {
                    // Every panel that shows the camera, on every monitor, gets the same flag.
                    List<IAMView> views = m.CurrentViewList.GetAllViewForCam(camera);
                    foreach (var view in views)
                    {
                        view.DisplayVideo = isVideoDisplayed;
                    }
                }
            }
        }

        /// <summary>
        /// Получить список хэндлов всех Мейн форм
        /// </summary>
        /// <returns>Список хендлов</returns>
        public List<IntPtr> GetAllMainFormHandles()
        {
            List<IntPtr> _formsHandles = new List<IntPtr>();

            foreach (Monitor m in monitorList)
            {
                // Reading Handle creates the window handle if it does not exist yet, so this
                // should run on the thread that owns the forms.
                if (m.MonitorForm != null)
                    _formsHandles.Add(m.MonitorForm.Handle);
            }

            return _formsHandles;
        }

        /// <summary>
        /// Установть состояние звука для мониторов
        /// </summary>
        /// <param name="isAudioOn">признак</param>
        public void SetAudioState(bool isAudioOn)
        {
            foreach (Monitor m in monitorList)
            {
                m.SetAudioState(isAudioOn);
            }
        }

        /// <summary>
        /// Установть состояние звука для камеры
        /// </summary>
        /// <param name="camera">камера</param>
        /// <param name="isAudioOn">признак</param>
        public void SetAudioState(IAMCamera camera, bool isAudioOn)
        {
            foreach (Monitor m in monitorList)
            {
                // Only the first monitor that has the camera is changed. If the camera is on
                // several monitors, the others keep their audio state.
                if (m.GetCamerasForMonitor().Contains(camera))
                {
                    m.SetAudioState(camera, isAudioOn);
                    break;
                }
            }
        }

        /// <summary>
        /// Вызывает событие изменения списка камер для монитора
        /// </summary>
        /// <param name="monitorNum">монитор</param>
        /// <param name="oldViewList">предыдущий список камер</param>
        /// <param name="newViewList">новый список камер</param>
        private void OnCurViewListChanged(int monitorNum, ViewList oldViewList, ViewList newViewList)
        {
            // Handlers run on the thread that raised the monitor's event, and their exceptions
            // reach the monitor.
            if (this.curViewListChanged != null)
            {
                this.curViewListChanged(monitorNum, oldViewList, newViewList);
            }
        }

        /// <summary>
        /// Вызывает событие изменения выбранной камеры
        /// </summary>
        /// <param name="oldCam">предыдущая камера</param>
        /// <param name="newCam">новая камера</param>
        private void OnSelectedCameraChanged(IAMCamera oldCam, IAMCamera newCam, CancelEventArgs args)
        {
            // A handler exception is published and not passed on. Handlers after the one that
            // threw do not run, and the caller then reads args.Cancel as it stood at that point.
            try
            {
                if (this.selectedCameraChanged != null)
                {
                    this.selectedCameraChanged(oldCam, newCam, args);
                }
            }
            catch (Exception ex) { ExceptionManager.Publish(ex, null); }
        }

        /// <summary>
        /// Вызывает событие создания монитора
        /// </summary>
        /// <param name="m">монитор</param>
        private void OnMonitorCreated(Monitor m)
        {
            // An exception from a handler leaves AddMonitor before the monitor is added to the
            // list.
            if (this.monitorCreated != null)
            {
                this.monitorCreated(m);
            }
        }

        /// <summary>
        /// Вызывает событие изменения списка камер
        /// </summary>
        /// <param name="oldList">предыдущий список</param>
        /// <param name="newList">новый список</param>
        private void OnDisplayedConnectionListChanged(List<CamManager.CamConnection> oldList, List<CamManager.CamConnection> newList)
        {
            if (this.displayedConnectionListChanged != null)
            {
                this.displayedConnectionListChanged(oldList, newList);
            }
        }


        #region Profile changer

        /// <summary>
        /// The latest queued or running profile task, or null before the first call.
        /// </summary>
        System.Threading.Tasks.Task profileUpdate;
        /// <summary>
        /// True while one follow-up run is queued behind the current task. It is cleared under the
        /// same instance lock that the Synchronized method takes.
        /// </summary>
        private bool needProfileUpdate;

        /// <summary>
        /// Call profile changer in another thread
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void UpdateCurrentProfilesAsync()
        {
            // When no task is running, a new one starts at once. For example, a first call starts
            // run A, a second call during A queues run B, and a third call while B is pending adds
            // nothing.
            if (profileUpdate == null || profileUpdate.IsCompleted)
            {
                profileUpdate = System.Threading.Tasks.Task.Run(() => UpdateCurrentProfiles());

                return;
            }

            if (!needProfileUpdate)
            {
                needProfileUpdate = true;
                // The continuation runs even if the previous run faulted, and clears the flag only
                // after its own UpdateCurrentProfiles finishes.
                profileUpdate = profileUpdate.ContinueWith(x => { UpdateCurrentProfiles(); lock (this) { needProfileUpdate = false; } });
            }
        }

        /// <summary>
        /// Меняет профили для текущих камер на мониторах
        /// </summary>
        private void UpdateCurrentProfiles()
        {
            var listCameras = new List<CamManager.CamConnection>();

            try
            {
                // The monitors' views are read without locking. An exception while collecting is
                // published, and the connections gathered up to that point are still processed.
                foreach (Monitor monitor in monitorList)
                {
                    if (monitor.CurrentViewList != null && monitor.CurrentViewList.Views != null)
                        foreach (IAMView panel in monitor.CurrentViewList.Views)
                            if (panel.Connection != null)
                                listCameras.Add(panel.Connection);
                }
            }
            catch (Exception ex) { ExceptionManager.Publish(new GetCameraListFromMonitorException(ex), null); }

            // Each distinct connection is checked in parallel. The task ends only when every
            // camera has been handled.
            System.Threading.Tasks.Parallel.ForEach(listCameras.Distinct(), connection => this.ChangeCurrentProfile(connection.Camera));
        }

        /// <summary>
        /// Change profile if camera is supported ExtendetProfiles
        /// </summary>
        /// <param name="camera">element to manage</param>
        public bool ChangeCurrentProfile(IAMCamera camera)
        {
            // Also tells the error report which mode was being applied when the exception was
            // thrown.
            bool isOnMonitor = false;

            try
            {
                // Cameras that are not accessible are skipped, and the method returns false for
                // them.
                if (camera.IsAccessibleCamera(false))
                {
                    VideoProfileInfo needProfile = null;

                    // True when some monitor shows exactly one panel and that panel shows this
                    // camera. A camera shown alone in this way gets the full-screen profile; every
                    // other camera gets the multi-screen profile.
                    isOnMonitor = monitorList.Any(
                        monitor =>
                            monitor.CurrentViewList?.Views != null &&
                            monitor.CurrentViewList.Views.Count == 1 &&
                            monitor.CurrentViewList.Views[0].Connection != null &&
                            monitor.CurrentViewList.Views[0].Connection.Camera == camera);

                    //if displayed on fullscreen monitor or in one-camera-mode
                    if (isOnMonitor)
                    {
                        // A target profile is looked up only when the connection string's key
                        // differs from the wanted key, and only an enabled profile with that key
                        // qualifies. For example, wanting key K1 while the string holds K2 selects
                        // the enabled K1 profile if one exists.
                        if (camera.conString.ProfileKey != camera.DisplayOnFullScreenProfileKey)
                            needProfile = camera.Profiles.FirstOrDefault(p => p.ProfileKey == camera.DisplayOnFullScreenProfileKey && p.IsEnable);
                    }
                    else // if not displayed on fullscreen monitor
                    {
                        if (camera.conString.ProfileKey != camera.DisplayOnMultyScreenProfileKey)
                            needProfile = camera.Profiles.FirstOrDefault(p => p.ProfileKey == camera.DisplayOnMultyScreenProfileKey && p.IsEnable);
                    }

                    // The switch also needs the current profile to differ from the target, so a
                    // camera already on the target profile is left as it is.
                    if (needProfile != null && camera.Profiles.Current.ProfileKey != needProfile.ProfileKey)
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.DebugFormat(Messages.Log_SelectingProfile, needProfile, camera, isOnMonitor ? Messages.SingleChannel : Messages.MultiChannel);
                        }
                        camera.Profiles.Current = needProfile;
                        // The stream is reconnected with a 30-second timeout so the new profile
                        // takes effect.
                        camera.ReconnectVideoStream(new TimeSpan(0, 0, 30));
                        // The camera row is updated in the pool and written to the same settings
                        // file that this manager uses.
                        CamManager.CamConnectionPool.instance.UpdateCameraRowFromConnection(camera, ViewManager.instance.SettingsPath);

                        return true;
                    }
                }
            }
            catch (Exception ex) { ExceptionManager.Publish(new UpdateProfilesForDisplayException(camera, (isOnMonitor ? "FullScreenMode" : "MultiScreenMode"), ex), null); }

            // Returns false when nothing was switched, including after a published exception.
            return false;
        }
        #endregion

        /// <summary>
        /// Устанавливает устройсво Wasapi вывода
        /// </summary>
        /// <param name="selectedAudioRenderDevice">устройсво вывода</param>
        public void SetSelectedAudioRenderDevice(AudioDeviceInfo selectedAudioRenderDevice)
        {
            // Passing the stored device again does nothing. Otherwise the device is stored and
            // sent to every monitor.
            if (AudioRenderDevice != selectedAudioRenderDevice)
            {
                AudioRenderDevice = selectedAudioRenderDevice;
                foreach (var monitor in monitorList)
                {
                    monitor.SetSelectedAudioRenderDevice(selectedAudioRenderDevice);
                }
            }
        }

        public void Dispose()
        {
            // The handler is attached before each Dispose call, so a monitor that reports during
            // Dispose is still seen. With no monitors, Disposed is never raised.
            for (int i = 0; i < monitorList.Count; i++)
            {
                monitorList[i].Disposed += Monitor_Disposed;
                monitorList[i].Dispose();
            }
        }

        private void Monitor_Disposed()
        {
            foreach (Monitor m in monitorList)
            {
                // Returns as soon as any monitor is not yet disposed. Only a report that arrives
                // when all monitors are disposed reaches OnDisposed.
                if (!m.IsDisposed) return;
            }
            // Raises the manager's Disposed event to its subscribers.
            OnDisposed();
        }

        private void OnDisposed()
        {
            if (disposed != null)
            {
                disposed();
            }
        }
    }
}
