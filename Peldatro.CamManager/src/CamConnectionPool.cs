/*
 * Keeps one shared pool of live camera connections and a DataTable of camera rows that mirrors the
 * camera list in the settings database, and keeps the two in step. LoadSettings stores the
 * database path and then loads the rows. Missing port, channel, profile and type values are filled
 * with defaults and saved. Multi-channel BDSeries rows are created one after another on a
 * background task, and every other row gets its connection in parallel. Connections are found by
 * camera ID or by MAC, channel and IP. Camera settings changes flow back into rows and the
 * database, while UpdateCameraInfoFromRow pushes edited rows into cameras. Both collections are
 * guarded by locking on the collection object itself.
 */
using DBManager;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Peldatro.Camera;
using Peldatro.NetworkDeviceInfo;
using VideoSource;

using ToolsClass = VideoSource.ToolsClass;

using System.Threading;
using Microsoft.ApplicationBlocks.ExceptionManagement;


namespace Peldatro.CamManager
{
    /// <summary>
    /// Reached through the static instance, because the constructor is protected. The pool never
    /// removes a connection on its own: only RemoveConnection takes entries out of connectionList.
    /// </summary>
    public class CamConnectionPool
    {

        /// <summary>
        /// Created when the type is first used, so it exists before LoadSettings has given it a
        /// database path.
        /// </summary>
        public static CamConnectionPool instance = new CamConnectionPool();

        private bool displayVideo;
        public bool DisplayVideo
        {
            get { return displayVideo; }
            set
            {
                displayVideo = value;
            }
        }
        /// <summary>
        /// Starts as an empty table named "Camera". Each LoadCameraList replaces the reference with
        /// a copy of the table read from the database, so code holding an older reference keeps the
        /// old rows.
        /// </summary>
        protected DataTable cameraListData;
        public DataTable CameraListData
        {
            get { return cameraListData; }
        }

        /// <summary>
        /// Most methods lock this list before reading or changing it. GetConnectionList, the
        /// Contains checks in GetConnectionForCamera(int) and Dispose read it without the lock.
        /// </summary>
        protected List<CamConnection> connectionList;

        public int ConectionCount
        {
            get
            {
                // Guards against a null list and returns 0, although the constructor always
                // creates the list.
                if (connectionList == null) return 0;
                return connectionList.Count;
            }
        }

        /// <summary>
        /// Read only when a CamConnection is constructed here, so changing it later does not reach
        /// connections that already exist.
        /// </summary>
        public bool IsAlarmDisabled { get; set; }

        /// <summary>
        /// The add accessor removes the delegate before adding it. Subscribing the same handler
        /// twice therefore still calls it only once per tour start. Synchronized makes add and
        /// remove take the instance lock.
        /// </summary>
        public event TourStartedHandler AnyTourStarted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                tourStartedHandlers -= value;
                tourStartedHandlers += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                tourStartedHandlers -= value;
            }
        }

        /// <summary>
        /// Invoked by OnAnyTourStarted whenever any pooled connection reports a tour start.
        /// </summary>
        [NonSerialized]
        TourStartedHandler tourStartedHandlers;

        /// <summary>
        /// Same de-duplicating subscription as AnyTourStarted, used for tour stops.
        /// </summary>
        public event TourStopedHandler AnyTourStoped
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                tourStopedHandlers -= value;
                tourStopedHandlers += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                tourStopedHandlers -= value;
            }
        }
        [NonSerialized]
        TourStopedHandler tourStopedHandlers;

        /// <summary>
        /// Raised with true when DisconnectAll begins and with false when it ends. The same handler
        /// cannot be registered twice.
        /// </summary>
        public event Action<bool> DisconnectStateChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                disconnectStateChangedHandlers -= value;
                disconnectStateChangedHandlers += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                disconnectStateChangedHandlers -= value;
            }
        }

        [NonSerialized]
        Action<bool> disconnectStateChangedHandlers;

        /// <summary>
        /// Raised once per RemoveConnection call with the cameras of the whole batch. It fires
        /// before those connections are disposed.
        /// </summary>
        public event Action<IEnumerable<IAMCamera>> ConnectionsRemoved;

        /// <summary>
        /// Raised once for each connection that AddConnection registers, always with a one-element
        /// array.
        /// </summary>
        public event Action<IEnumerable<IAMCamera>> ConnectionsAdded;

        /// <summary>
        /// Stays empty until LoadSettings is called. While it is empty, AddConnection does not ask
        /// the database for a new camera ID.
        /// </summary>
        protected string settingsDBPath = "";

        protected CamConnectionPool()
        {
            cameraListData = new DataTable("Camera");
            connectionList = new List<CamConnection>();
        }

        /// <summary>
        /// Scans the live connections in list order and returns the first camera whose CameraID
        /// matches, or null. An id of 0 matches a camera that has not been numbered yet.
        /// </summary>
        public IAMCamera GetDeviceById(int id)
        {
            lock (connectionList)
            {
                foreach (var item in connectionList)
                {
                    if (item.Camera.CameraID == id)
                        return item.Camera;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks the camera up by MAC, channel and IP. If no match is found, it builds a connection
        /// around the given camera object and registers it, so the result is never null. cam must
        /// not be null, because its MAC and connection string are read first.
        /// </summary>
        public CamConnection GetConnectionForCamera(IAMCamera cam)
        {
            CamConnection con = GetConnectionForCamera(cam.MacAddress, (int)cam.conString.channel, cam.conString.ip);
            if (con != null)
                return con;
            con = new CamConnection(cam, IsAlarmDisabled);
            AddConnection(con);
            return con;
        }

        /// <summary>
        /// Subscribed to each camera's CameraSettingsChanged event in both CreateConnection
        /// overloads that take a camera or a connection string.
        /// </summary>
        void cam_CameraSettingsChanged(IAMCamera sender, List<SettingsItemDescription> settings)
        {
            UpdateDeviceSettings(sender, settings);
        }

        /// <summary>
        /// Writes changed settings into the stored rows. Only the first item's group is checked.
        /// For "ConnectConfig", every row sharing the camera's MAC is updated, so all channels of
        /// one device stay in step. For any other group, only the row matched by CameraID is
        /// updated. An empty settings list makes settings[0] throw before the try block.
        /// </summary>
        public void UpdateDeviceSettings(IAMCamera sender, List<SettingsItemDescription> settings)
        {
            lock (cameraListData)
            {
                List<DataRow> rowList;
                if (settings[0].group == "ConnectConfig")
                    rowList = GetRowsByMacAdress(sender.MacAddress);
                else
                {
                    rowList = new List<DataRow>();
                    // GetRowFromCamera may return null; that null entry is skipped by the null
                    // check in the loop below.
                    rowList.Add(GetRowFromCamera(sender));
                }

                try
                {
                    foreach (var row in rowList)
                    {
                        if (row != null)
                        {
                            lock (row.Table)
                            {
                                foreach (SettingsItemDescription settingitem in settings)
                                {
                                    // Each setting whose name matches a column replaces the cell
                                    // with its default string value. Names without a matching
                                    // column are ignored.
                                    if (row.Table.Columns.Contains(settingitem.name))
                                        row[settingitem.name] = settingitem.defstrval;

                                    if (row.Table.Columns.Contains("Misc"))
                                    {
                                        if (sender.IsIntercom && Convert.ToString(row["Misc"]) != "Intercom")
                                            row["Misc"] = "Intercom";
                                    }
                                    // The "Specific" item stands for the camera type's parameters.
                                    // These are serialized into a byte array and stored as one
                                    // binary cell.
                                    if (settingitem.name == "Specific")
                                    {
                                        MemoryStream stream = new MemoryStream();
                                        sender.WriteCameraTypeParameters(stream);
                                        if (row.Table.Columns.Contains("CameraTypeParameters"))
                                            row["CameraTypeParameters"] = stream.ToArray();
                                    }
                                }
                                // Only rows whose values actually changed are written.
                                // AcceptChanges then resets the row to Unchanged, so the next call
                                // sees only its own edits.
                                if (row.RowState == DataRowState.Modified)
                                {
                                    CameraListSerialization.WriteCameraInfo(row, settingsDBPath);
                                    row.AcceptChanges();
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures are published and not rethrown. Rows already written before the
                    // failure keep their new values.
                    ExceptionManager.Publish(new CameraSettingsChangedException(sender.conString, ex));
                }
            }
        }

        public CamConnection GetConnectionForCamera(string mac, int channel)
        {
            // Converts the text MAC to bytes and searches with an empty IP, which makes the IP
            // match any value.
            return GetConnectionForCamera(MACAddress.StringToMacAddress(mac), channel); ;
        }

        /// <summary>
        /// Returns the first connection whose camera has the same MAC bytes and channel. When ip is
        /// empty, the IP is not compared. For example, with cameras on the same MAC and channel 2
        /// at two IPs, ip "" returns the first one in list order, while a given IP returns only the
        /// exact match.
        /// </summary>
        public CamConnection GetConnectionForCamera(byte[] mac, int channel, string ip = "")
        {
            lock (connectionList)
            {
                foreach (CamConnection con in connectionList)
                {
                    if (con.Camera != null && VideoSource.ToolsClass.CompareMac(con.Camera.MacAddress, mac) && con.Camera.conString.channel == channel)
                    {
                        if (ip == "" || (ip != "" && con.Camera.conString.ip == ip))
                            return con;
                    }
                }
            }
            return null;

        }
        /// <summary>
        /// Tries the current table first. If the ID is not there, it reloads the whole camera list
        /// from the database, which also creates connections for every row, and tries once more. It
        /// throws CamConnectionLoadException when the ID still has no row.
        /// </summary>
        public virtual CamConnection GetConnectionForCamera(int camID)
        {
            CamConnection instance = CreateConnectionFromList(camID);
            if (instance != null)
            {
                // CreateConnectionFromList returns either a pooled connection or one that
                // CreateConnection has already registered, so this check keeps the same connection
                // from being added twice.
                if (connectionList.Contains(instance) == false) AddConnection(instance);
                return instance;
            }
            else
            {
                LoadCameraList();
                instance = CreateConnectionFromList(camID);
                if (instance != null)
                {
                    if (connectionList.Contains(instance) == false) AddConnection(instance);
                    return instance;
                }
                else
                    throw new CamConnectionLoadException();
            }
        }

        /// <summary>
        /// Returns null when no row has this CameraID. Otherwise it first looks for a live
        /// connection with a non-zero matching ID, because &amp;&amp; binds tighter than ||.
        /// Failing that, it matches the row's MAC (formatted with "-"), channel and IP, and stamps
        /// camID onto that camera. Only when nothing matches is a new connection created from the
        /// first row.
        /// </summary>
        public CamConnection CreateConnectionFromList(int camID)
        {
            lock (cameraListData)
            {
                // The ID is inserted into a DataTable filter expression. Several rows with the
                // same ID are allowed, but only rows[0] is used.
                DataRow[] rows = cameraListData.Select("CameraID = " + Convert.ToString(camID));
                if (rows.Length > 0)
                {
                    lock (connectionList)
                    {
                        DataRow cameraRow = rows[0];
                        foreach (CamConnection connection in connectionList)
                        {
                            IAMCamera device = connection.Camera;

                            if (device.CameraID != 0 && device.CameraID == camID ||
                                (MACAddress.MacAddressToString(device.MacAddress, "-") == cameraRow.GetValueOrDefault<string>("MacAddress", string.Empty) &&
                                device.conString.channel == cameraRow.GetValueOrDefault<uint>("Channel", 0) &&
                                device.conString.ip == cameraRow.GetValueOrDefault<string>("Ip", string.Empty)))
                            {
                                device.CameraID = camID;

                                return connection;
                            }
                        }
                    }
                    // Runs while cameraListData is still locked. Nested locks from the same thread
                    // are allowed because Monitor locks are re-entrant.
                    return CreateConnection(rows[0]);
                }
                return null;
            }
        }

        /// <summary>
        /// Returns a shallow copy that callers can iterate while the pool changes. The copy is
        /// taken without locking the list.
        /// </summary>
        public List<CamConnection> GetConnectionList()
        {
            return new List<CamConnection>(connectionList);
        }

        /// <summary>
        /// Collects the camera of each connection under the list lock, so the result is a stable
        /// snapshot.
        /// </summary>
        public List<IAMCamera> GetCameraList()
        {
            List<IAMCamera> res = new List<IAMCamera>();
            lock (connectionList)
            {
                foreach (CamConnection con in connectionList)
                {
                    res.Add(con.Camera);
                }
            }
            return res;
        }

        /// <summary>
        /// Registers a connection: it hooks tour events and draws a fresh ID from the database for
        /// unnumbered cameras once a path is set. The list is then updated under the lock, and
        /// ConnectionsAdded is raised after the lock is released. It does not check for duplicates;
        /// callers do that.
        /// </summary>
        void AddConnection(CamConnection con)
        {
            con.TourStarted += new TourStartedHandler(connection_TourStarted);
            con.TourStoped += new TourStopedHandler(connection_TourStoped);
            if (con.Camera.CameraID == 0 && settingsDBPath != "")
            {
                int camID = CameraListSerialization.GetCameraID(settingsDBPath);
                con.Camera.CameraID = camID;
            }
            lock (connectionList)
            {
                connectionList.Add(con);
            }
            OnNewCamConnectioAdded(con);
        }

        public void RemoveConnection(List<CamConnection> rList)
        {
            lock (connectionList)
            {
                // When rList has as many items as the pool, the whole list is cleared without
                // comparing the items. Otherwise only members of rList are removed.
                if (rList.Count == connectionList.Count)
                    connectionList.Clear();
                else
                    connectionList.RemoveAll(item => rList.Contains(item));
            }
            // Handlers are told about the removal while the cameras are still undisposed. The
            // connections are unhooked and disposed only afterwards.
            OnCamConnectionRemoved(rList);

            foreach (CamConnection r in rList)
            {
                r.TourStarted -= connection_TourStarted;
                r.TourStoped -= connection_TourStoped;
                r.Dispose();
            }
        }

        void OnCamConnectionRemoved(List<CamConnection> removedList)
        {
            // Select is lazy, so a handler that keeps the sequence reads the Camera properties
            // each time it enumerates them.
            ConnectionsRemoved?.Invoke(removedList.Select(c => c.Camera));
        }

        void OnNewCamConnectioAdded(CamConnection con)
        {
            ConnectionsAdded?.Invoke(new IAMCamera[] { con.Camera });
        }

        public void DisconnectAllAsync()
        {
            // Starts DisconnectAll on a pool task and returns at once. The task is not awaited, so
            // callers learn the outcome only through DisconnectStateChanged.
            Task.Factory.StartNew(() =>
            {
                DisconnectAll();
            });
        }
        /// <summary>
        /// Raises DisconnectStateChanged(true), then disconnects every connection that is not
        /// already disconnected, then raises false from finally. False is raised even after an
        /// abort or an early return. A failure on one connection is published and the loop moves on
        /// to the next.
        /// </summary>
        public void DisconnectAll()
        {
            try
            {
                OnDisconnectStateChanged(true);
                List<CamConnection> snapshot;
                // Iterates a snapshot so that slow Disconnect calls do not hold the list lock and
                // the list can change meanwhile.
                lock (connectionList)
                    snapshot = new List<CamConnection>(connectionList);
                foreach (CamConnection con in snapshot)
                {
                    if (con.Status != ConStatus.Disconnected)
                    {
                        try
                        {
                            con.Disconnect();
                        }
                        catch (ThreadAbortException) { return; }
                        catch (Exception ex)
                        {
                            ExceptionManager.Publish(ex);
                        }
                    }
                }
            }
            catch (ThreadAbortException) { return; }
            finally
            {
                OnDisconnectStateChanged(false);
            }
        }

        void OnDisconnectStateChanged(bool state)
        {
            if (disconnectStateChangedHandlers != null)
                disconnectStateChangedHandlers(state);
        }

        /// <summary>
        /// The path is stored before loading, because LoadCameraList reads from it and
        /// AddConnection uses it to hand out new camera IDs.
        /// </summary>
        public void LoadSettings(string settingsDBPath)
        {
            this.settingsDBPath = settingsDBPath;
            LoadCameraList();
        }

        protected void LoadCameraList()
        {
            // Passing null for ids makes the reader return the full camera list.
            LoadCameraList(null);
        }

        /// <summary>
        /// A null table from the reader leaves both the current rows and the connections unchanged.
        /// Otherwise defaults are filled in and persisted, and a failure there is published without
        /// stopping the load. Multi-channel BDSeries rows are then split off, and the remaining
        /// rows get connections in parallel. Each row's failure is published on its own by
        /// TryToCreateConnection.
        /// </summary>
        protected virtual void LoadCameraList(List<int> ids)
        {
            DataTable dataTable = CameraListSerialization.ReadCameraInfoList(settingsDBPath, ids);

            if (dataTable != null)
            {
                cameraListData = dataTable.Copy();
                // The copy is renamed to "Camera" so the table keeps the same name as the one the
                // constructor creates.
                cameraListData.TableName = "Camera";
                try { RestoreRowsInCameraTable(); }
                catch (ThreadAbortException) { throw; }
                catch (Exception ex) { ExceptionManager.Publish(ex); }

                List<DataRow> cameraListViewNode = cameraListData.AsEnumerable().ToList();

                SeparateFishEye(cameraListViewNode);

                if (cameraListViewNode.Count > 0)
                {
                    Parallel.ForEach(cameraListViewNode, camInfo =>
                    {
                        TryToCreateConnection(camInfo);
                    });
                }
            }
        }

        /// <summary>
        /// Lets one bad row fail without affecting the others. The error is published with the
        /// connection string built from that row.
        /// </summary>
        void TryToCreateConnection(DataRow row)
        {
            try
            {
                CreateConnection(row);
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new CamOptionsSettingException(Peldatro.Camera.ConStringFactory.FromDataRow(row), ex));
            }
        }

        /// <summary>
        /// Among BDSeries rows, keeps only those whose MAC appears more than once. It removes them
        /// from channels and creates them one after another on a background task, outside the
        /// parallel pass. For example, BDSeries rows with MACs A, A and B: the B row is dropped
        /// from fishEyeRows, and both A rows leave channels to be created sequentially.
        /// </summary>
        void SeparateFishEye(List<DataRow> channels)
        {
            List<DataRow> fishEyeRows = channels.Where(r => r["CAMTYPE"].ToString() == "BDSeries").ToList();
            if (fishEyeRows.Count() > 0)
            {
                for (int i = 0; i < fishEyeRows.Count(); i++)
                {
                    if (fishEyeRows.Count(r => (string)r["MACADDRESS"] == (string)fishEyeRows[i]["MACADDRESS"]) == 1)
                    {
                        // After RemoveAt, i-- keeps the index on the element that slid into this
                        // slot. A removed row had a unique MAC, so the counts for the remaining
                        // rows do not change.
                        fishEyeRows.RemoveAt(i);
                        i--;
                    }
                }
                if (fishEyeRows.Count > 0)
                {
                    foreach (var item in fishEyeRows)
                        channels.Remove(item);
                    Task.Run(() =>
                    {
                        foreach (var fisheyeRow in fishEyeRows)
                            TryToCreateConnection(fisheyeRow);
                    });
                }
            }
        }

        /// <summary>
        /// Fills each row whose PORT, HTTP, RtspPort, Channel, Profile, CamType or CamModel value
        /// cannot be read with a default: 80, 80, 554, 0, the default profile key, or an empty
        /// string. The table is written back only if some row changed, and only then are changes
        /// accepted. On failure the in-memory edits are rejected and the error is wrapped, while
        /// ThreadAbortException is rethrown as it is.
        /// </summary>
        void RestoreRowsInCameraTable()
        {
            lock (cameraListData)
            {
                try
                {
                    Boolean changed = false;
                    foreach (DataRow row in cameraListData.Rows)
                    {
                        UInt16 temp;
                        if (!row.TryParse("PORT", out temp))
                        {
                            row["PORT"] = (UInt16)80;
                            changed = true;
                        }
                        if (!row.TryParse("HTTP", out temp))
                        {
                            row["HTTP"] = (UInt16)80;
                            changed = true;
                        }
                        if (!row.TryParse("RtspPort", out temp))
                        {
                            row["RtspPort"] = (UInt16)554;
                            changed = true;
                        }
                        if (!row.TryParse("Channel", out temp))
                        {
                            row["Channel"] = 0;
                            changed = true;
                        }
                        string var;
                        if (!row.TryParse("Profile", out var))
                        {
                            row["Profile"] = ProfileInfo.DefaultProfileKey;
                            changed = true;
                        }

                        if (!row.TryParse("CamType", out var))
                        {
                            row["CamType"] = string.Empty;
                            changed = true;
                        }
                        if (!row.TryParse("CamModel", out var))
                        {
                            row["CamModel"] = string.Empty;
                            changed = true;
                        }
                    }
                    if (changed)
                    {
                        CameraListSerialization.WriteCameraInfoList(settingsDBPath, cameraListData);
                        cameraListData.AcceptChanges();
                    }
                }
                catch (Exception ex)
                {
                    cameraListData.RejectChanges();
                    if (ex is ThreadAbortException)
                        throw;
                    else
                        throw new RestoreRowsInCameraTableException(ex);
                }
            }
        }

        /// <summary>
        /// Builds the connection string, type, ID and model from the row and reuses or creates a
        /// connection through the typed overload. It then restores the camera's stored state from
        /// the row, which also happens for a reused connection. Other errors are wrapped with the
        /// connection string. If building that string was what failed, FromDataRow is called again
        /// for the wrapper.
        /// </summary>
        public CamConnection CreateConnection(DataRow camInfo)
        {
            ConString cString = null;
            try
            {
                cString = ConStringFactory.FromDataRow(camInfo);

                var camType = ToolsClass.String2CamType(camInfo.GetValueOrDefault<string>("CamType", string.Empty));
                var camID = camInfo.GetValueOrDefault<int>("CameraID", 0);
                var camModel = camInfo.GetValueOrDefault<string>("CAMMODEL", string.Empty);
                CamConnection con = CreateConnection(cString, camType, camID, camModel);
                con.Camera.RestoreFromRepository(camInfo);

                //PTZEvent
                var action = con.Camera.ActionOnPTZEvent;

                return con;
            }
            catch (ThreadAbortException e)
            {
                throw e;
            }
            catch (CamConnectionCreatingException e)
            {
                throw e;
            }
            catch (Exception ex)
            {
                throw new CamConnectionCreatingException(cString == null ? ConStringFactory.FromDataRow(camInfo) : cString, ex);
            }
        }

        /// <summary>
        /// Finds or creates the connection by MAC, channel and IP. If the pooled camera's
        /// connection string differs from cam's, the new one is copied over and a reconnect is
        /// flagged, unless remapping is disabled. The settings-changed handler is then attached to
        /// the pooled camera.
        /// </summary>
        public CamConnection CreateConnection(IAMCamera cam, bool isConStringRemappingDisabled = false)
        {
            var con = GetConnectionForCamera(cam);
            if (!isConStringRemappingDisabled && con != null && cam != null && cam.conString != null && !con.Camera.conString.Equals(cam.conString))
            {
                // remapping
                con.Camera.conString = cam.conString;
                con.Camera.NeedReconnect = true;
            }

            con.Camera.CameraSettingsChanged += cam_CameraSettingsChanged;
            return con;
        }

        /// <summary>
        /// Returns the first pooled connection whose connection string compares equal with == and
        /// whose type matches. Otherwise it creates one, sets the given ID, hooks settings changes
        /// and registers it. A cameraID of 0 lets AddConnection assign an ID from the database once
        /// a path is set.
        /// </summary>
        public CamConnection CreateConnection(ConString cString, CamType camType, int cameraID, string camModel = null)
        {
            CamConnection instance;
            try
            {
                lock (connectionList)
                {
                    foreach (CamConnection existInstance in connectionList)
                    {
                        if (existInstance.Camera.conString == cString && existInstance.Camera.type == camType)
                        {
                            return existInstance;
                        }
                    }
                }
                // The list lock is released before the new connection is built and added, so the
                // search and the add are two separate steps.
                instance = new CamConnection(camType, cString, camModel, IsAlarmDisabled);
                instance.Camera.CameraID = cameraID;
                instance.Camera.CameraSettingsChanged += cam_CameraSettingsChanged;
                AddConnection(instance);
                return instance;
            }
            catch (ThreadAbortException e)
            {
                throw e;
            }
            catch (Exception ex)
            {
                throw new CamConnectionCreatingException(cString, ex);
            }
        }
        public CamConnection CreateConnection(ConString cString, CamType camType)
        {
            // Passes ID 0, so the camera receives a database-assigned ID when a settings path is
            // set.
            return CreateConnection(cString, camType, 0);
        }


        /// <summary>
        /// Looks for a pooled camera with EPTZ support at the same IP, HTTP port and login, and
        /// returns its joint-use element. The match is cast to BDSeries.Camera. Any exception,
        /// including a failed cast, makes the method return false with jointElement null.
        /// </summary>
        public bool GetJointElementForBD(ConString cString, out BDSeries.JointUseElement jointElement)
        {

            jointElement = null;

            try
            {
                lock (connectionList)
                {
                    IEnumerable<BDSeries.Camera> cams = connectionList
                                .Where(c => c.Camera.isEPTZSupported && c.Camera.conString.ip == cString.ip && c.Camera.conString.HttpPort == cString.HttpPort && c.Camera.conString.login == cString.login)
                                .Select(c => ((BDSeries.Camera)c.Camera));

                    jointElement = cams?.FirstOrDefault()?.GetJointUseElement();
                }

                return jointElement != null;
            }
            catch (Exception)
            {

            }


            return false;
        }

        /// <summary>
        /// For each pooled connection, finds the first non-deleted row with the same MAC and
        /// channel. If that row was edited, its values are pushed into the camera, with a reconnect
        /// when needed. The camera's type parameters and intercom mark are then written back, and
        /// the row is accepted. Finally the whole table is saved. Any error is published, and
        /// nothing is saved.
        /// </summary>
        public virtual void UpdateCameraInfo()
        {
            try
            {
                foreach (var con in GetConnectionList())
                {
                    IAMCamera device = con.Camera;
                    lock (cameraListData)
                    {
                        foreach (DataRow row in cameraListData.Rows)
                        {
                            bool isConditionOne = row.RowState != DataRowState.Deleted;
                            bool isConditionTwo = row.GetValueOrDefault<string>("MacAddress", string.Empty) == MACAddress.MacAddressToString(device.MacAddress, "-");
                            bool isConditionTree = row.GetValueOrDefault<uint>("Channel", 0) == device.conString.channel;
                            if (isConditionOne && isConditionTwo && isConditionTree)
                            {
                                if (row.RowState == DataRowState.Modified)
                                {
                                    UpdateCameraInfoFromRow(row);
                                    if (device.NeedReconnect)
                                        con.Reconnect();
                                }
                                using (MemoryStream stream = new MemoryStream())
                                {
                                    device.WriteCameraTypeParameters(stream);
                                    // Assumes a CameraTypeParameters column exists. Without it
                                    // this line throws, the outer catch publishes the error, and
                                    // the table is not saved.
                                    row["CameraTypeParameters"] = stream.ToArray();
                                    if (device.IsIntercom)
                                        row["Misc"] = "Intercom";
                                }
                                row.AcceptChanges();
                                break;
                            }
                        }
                    }
                }
                CameraListSerialization.WriteCameraInfoList(settingsDBPath, cameraListData);
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new CamListInfoDataBaseUpdatingException(settingsDBPath, ex));
            }
        }

        /// <summary>
        /// Copies the device's current state into its row, found by CameraID, for each column the
        /// table has, and writes the row to DBPath if it was modified. No AcceptChanges is called
        /// here, so a modified row stays Modified, and a later UpdateCameraInfo will push it back
        /// into the camera.
        /// </summary>
        public void UpdateCameraRowFromConnection(IAMCamera device, string DBPath)
        {
            if (device == null) return;
            lock (cameraListData)
            {
                DataRow row = GetRowFromCamera(device);
                if (row == null)
                    return;
                string column;
                column = "Name";
                if (row.Table.Columns.Contains(column))
                {
                    string storedValue = row.GetValueOrDefault<string>(column, string.Empty);
                    // Either branch stores the device's name, because the stored value is kept
                    // only when it already equals the device value. The columns below follow the
                    // same pattern.
                    row[column] = device.DeviceName != storedValue ? device.DeviceName : storedValue;
                }
                column = "DeviceID";
                if (row.Table.Columns.Contains(column))
                {
                    string storedValue = row.GetValueOrDefault<string>(column, string.Empty);
                    row[column] = (device.CamID.ToString()) != storedValue ? (object)device.CamID : storedValue;
                }
                column = "MacAddress";
                if (row.Table.Columns.Contains(column))
                {
                    string storedValue = row.GetValueOrDefault<string>(column, string.Empty);
                    string mac = MACAddress.MacAddressToString(device.MacAddress, "-");
                    row[column] = (mac) != storedValue ? mac : storedValue;
                }
                column = "CamType";
                if (row.Table.Columns.Contains(column))
                {
                    string storedValue = row.GetValueOrDefault<string>(column, string.Empty);
                    row[column] = (device.type.ToString()) != storedValue ? device.type.ToString() : storedValue;
                }
                column = "UserDisconnectedFlag";
                if (row.Table.Columns.Contains(column))
                {
                    bool storedValue = row.GetValueOrDefault<bool>(column, false);
                    row[column] = (device.UserDisconnectedFlag) != storedValue ? device.UserDisconnectedFlag : storedValue;
                }
                column = "Misc";
                if (row.Table.Columns.Contains(column))
                {
                    string storedValue = row.GetValueOrDefault<string>(column, string.Empty);
                    // Sets "Intercom" when the device is an intercom. Otherwise it keeps the
                    // stored text, so this method never clears the mark.
                    row[column] = device.IsIntercom && (storedValue != "Intercom") ? "Intercom" : storedValue;
                }
                column = "MultyScreenProfile";
                if (row.Table.Columns.Contains(column))
                {
                    string storedValue = row.GetValueOrDefault<string>(column, string.Empty);
                    row[column] = (device.DisplayOnMultyScreenProfileKey) != storedValue ? device.DisplayOnMultyScreenProfileKey : storedValue;
                }
                column = "FullScreenProfile";
                if (row.Table.Columns.Contains(column))
                {
                    string storedValue = row.GetValueOrDefault<string>(column, string.Empty);
                    row[column] = (device.DisplayOnFullScreenProfileKey) != storedValue ? device.DisplayOnFullScreenProfileKey : storedValue;
                }
                column = "CameraTypeParameters";
                if (row.Table.Columns.Contains(column))
                {
                    byte[] storedValue = row.GetValueOrDefault<byte[]>(column, new byte[] { });
                    MemoryStream stream = new MemoryStream();
                    device.WriteCameraTypeParameters(stream);
                    byte[] buffer = stream.ToArray();
                    // Compares the serialized parameters byte by byte against the stored array. A
                    // missing cell is read as an empty array.
                    row[column] = ((Enumerable.SequenceEqual(buffer, storedValue)) ? storedValue : buffer);
                }
                var conString = device.conString;
                if (conString != null)
                {
                    column = "IP";
                    if (row.Table.Columns.Contains(column))
                    {
                        string storedValue = row.GetValueOrDefault<string>(column, string.Empty);
                        row[column] = (conString.ip != storedValue) ? conString.ip : storedValue;
                    }
                    column = "Port";
                    if (row.Table.Columns.Contains(column))
                    {
                        // A missing port is read as 80 here and a missing RTSP port as 554 below,
                        // the same defaults that RestoreRowsInCameraTable writes.
                        ushort storedValue = row.GetValueOrDefault<ushort>(column, (ushort)(80));
                        row[column] = (conString.port != storedValue) ? conString.port : storedValue;
                    }
                    column = "Http";
                    if (row.Table.Columns.Contains(column))
                    {
                        ushort storedValue = row.GetValueOrDefault<ushort>(column, (ushort)(80));
                        row[column] = (conString.HttpPort != storedValue) ? conString.HttpPort : storedValue;
                    }
                    column = "RtspPort";
                    if (row.Table.Columns.Contains(column))
                    {
                        ushort storedValue = row.GetValueOrDefault<ushort>(column, (ushort)(554));
                        row[column] = (conString.RtspPort != storedValue) ? conString.RtspPort : storedValue;
                    }
                    column = "Login";
                    if (row.Table.Columns.Contains(column))
                    {
                        string storedValue = row.GetValueOrDefault<string>(column, string.Empty);
                        row[column] = (conString.login != storedValue) ? conString.login : storedValue;
                    }
                    column = "Pass";
                    if (row.Table.Columns.Contains(column))
                    {
                        string storedValue = row.GetValueOrDefault<string>(column, string.Empty);
                        row[column] = (conString.password != storedValue) ? conString.password : storedValue;
                    }
                    column = "Channel";
                    if (row.Table.Columns.Contains(column))
                    {
                        uint storedValue = row.GetValueOrDefault<uint>(column, 0);
                        row[column] = (conString.channel != storedValue) ? conString.channel : storedValue;
                    }
                    column = "Profile";
                    if (row.Table.Columns.Contains(column))
                    {
                        string storedValue = row.GetValueOrDefault<string>(column, ProfileInfo.DefaultProfileKey);
                        row[column] = conString.ProfileKey != storedValue ? conString.ProfileKey : storedValue;
                    }
                }

                //PTZAction
                var PTZAction = device.ActionOnPTZEvent;
                if (device.ActionOnPTZEvent != null)
                {
                    column = "GoToIfAlarmType";
                    if (row.Table.Columns.Contains(column))
                    {
                        // Stored as the enum name, which is the form UpdateCameraInfoFromRow
                        // parses back with Enum.Parse.
                        row[column] = PTZAction.GoToIfAlarmType.ToString();
                    }
                    column = "PauseIfTourStoped";
                    if (row.Table.Columns.Contains(column))
                    {
                        row[column] = PTZAction.PauseIfTourStoped;
                    }
                    column = "GoToIfAlarmNum";
                    if (row.Table.Columns.Contains(column))
                    {
                        // A null alarm number is stored as DBNull.
                        row[column] = PTZAction.GoToIfAlarmNum != null ? (object)PTZAction.GoToIfAlarmNum : DBNull.Value;
                    }
                }

                if (row.RowState == DataRowState.Modified)
                {
                    CameraListSerialization.WriteCameraInfo(row, DBPath);
                }
            }
        }

        /// <summary>
        /// Pushes a row's values into its camera. The connection is found by CameraID, which may
        /// reload the list or throw, or else by MAC, channel and IP. Nulls in the row are
        /// normalized and written back into the row. Changes to IP, port, HTTP port, login or
        /// password set NeedReconnect. Name, URL, profile and RTSP port changes do not.
        /// </summary>
        public void UpdateCameraInfoFromRow(DataRow info)
        {
            CamConnection con = null;
            if (info["CameraID"] != DBNull.Value)
                con = GetConnectionForCamera(Convert.ToInt32(info["CameraID"]));
            else
            {
                lock (connectionList)
                {
                    foreach (CamConnection cam in connectionList)
                    {
                        if (MACAddress.MacAddressToString(cam.Camera.MacAddress, "-") == info["MacAddress"].ToString()
                            && cam.Camera.conString.channel == Convert.ToUInt32(info["channel"])
                            && cam.Camera.conString.ip == info["Ip"].ToString())
                        {
                            con = cam;
                            break;
                        }
                    }
                }
            }
            if (con != null)
            {
                if (info.Table.Columns.Contains("CameraID") && info["CameraID"] != DBNull.Value)
                {
                    if (con.Camera.CameraID != Convert.ToInt32(info["CameraID"]))
                        con.Camera.CameraID = Convert.ToInt32(info["CameraID"]);
                }
                if (info.Table.Columns.Contains("Name"))
                {
                    info["Name"] = info["Name"] == DBNull.Value ? "" : (string)info["Name"];
                    if (con.Camera.DeviceName != (string)info["Name"])
                        con.Camera.DeviceName = (string)info["Name"];
                }
                if (info.Table.Columns.Contains("IP"))
                {
                    info["IP"] = info["IP"] == DBNull.Value ? "" : (string)info["IP"];
                    if (con.Camera.conString.ip != (string)info["IP"])
                    {
                        con.Camera.conString.ip = (string)info["IP"];
                        con.Camera.NeedReconnect = true;
                    }
                }
                if (info.Table.Columns.Contains("URL"))
                {
                    info["URL"] = info["URL"] == DBNull.Value ? string.Empty : (string)info["URL"];
                    UrlConString urlConString = con.Camera.conString as UrlConString;
                    if (urlConString != null)
                    {
                        // An empty URL turns a URL connection string back into a plain ConString
                        // that carries over the same endpoint fields.
                        if ((string)info["URL"] == string.Empty)
                        {
                            con.Camera.conString = null;
                            con.Camera.conString = new ConString
                            {
                                ip = urlConString.ip,
                                port = urlConString.port,
                                RtspPort = urlConString.RtspPort,
                                HttpPort = urlConString.HttpPort,
                                login = urlConString.login,
                                password = urlConString.password,
                                channel = urlConString.channel,
                                ConnectionChannel = urlConString.ConnectionChannel,
                                ProfileKey = urlConString.ProfileKey,
                            };
                        }
                        else if (urlConString.Url != (string)info["URL"])
                            urlConString.Url = (string)info["URL"];
                    }
                    else if ((string)info["URL"] != string.Empty)
                    {
                        // A non-empty URL on a plain connection string replaces it with a
                        // UrlConString that copies every endpoint field and adds the URL.
                        ConString prevConString = con.Camera.conString;
                        con.Camera.conString = null;
                        con.Camera.conString = new UrlConString()
                        {
                            ip = prevConString.ip,
                            port = prevConString.port,
                            RtspPort = prevConString.RtspPort,
                            HttpPort = prevConString.HttpPort,
                            login = prevConString.login,
                            password = prevConString.password,
                            channel = prevConString.channel,
                            ConnectionChannel = prevConString.ConnectionChannel,
                            ProfileKey = prevConString.ProfileKey,
                            Url = (string)info["URL"]
                        };
                    }
                }
                if (info.Table.Columns.Contains("Port"))
                {
                    // A null port becomes 0 in the row before the comparison, so a camera with
                    // port 80 is then changed to port 0 and flagged for reconnect.
                    info["PORT"] = info["PORT"] == DBNull.Value ? (UInt16)0 : Convert.ToUInt16(info["Port"]);
                    if (con.Camera.conString.port != Convert.ToUInt16(info["Port"]))
                    {
                        con.Camera.conString.port = Convert.ToUInt16(info["Port"]);
                        con.Camera.NeedReconnect = true;
                    }
                }
                if (info.Table.Columns.Contains("Http"))
                {
                    info["HTTP"] = info["HTTP"] == DBNull.Value ? (UInt16)0 : Convert.ToUInt16(info["Http"]);
                    if (con.Camera.conString.HttpPort != Convert.ToUInt16(info["Http"]))
                    {
                        con.Camera.conString.HttpPort = Convert.ToUInt16(info["Http"]);
                        con.Camera.NeedReconnect = true;
                    }
                }
                if (info.Table.Columns.Contains("Login"))
                {
                    info["Login"] = info["Login"] == DBNull.Value ? "" : (string)info["Login"];
                    if (con.Camera.conString.login != (string)info["Login"])
                    {
                        con.Camera.conString.login = (string)info["Login"];
                        con.Camera.NeedReconnect = true;
                    }
                }
                if (info.Table.Columns.Contains("Pass"))
                {
                    info["Pass"] = info["Pass"] == DBNull.Value ? "" : (string)info["Pass"];
                    if (con.Camera.conString.password != (string)info["Pass"])
                    {
                        con.Camera.conString.password = (string)info["Pass"];
                        con.Camera.NeedReconnect = true;
                    }
                }
                if (info.Table.Columns.Contains("GOTOIFALARMTYPE"))
                {
                    if (con.Camera.ActionOnPTZEvent == null)
                        con.Camera.ActionOnPTZEvent = new PTZAction();
                    // An empty or null alarm type means PresetTour.NULL. Any other text must be an
                    // exact PresetTour name, or Enum.Parse throws.
                    con.Camera.ActionOnPTZEvent.GoToIfAlarmType = (info["GoToIfAlarmType"] == DBNull.Value || ((string)info["GoToIfAlarmType"]) == "") ? PresetTour.NULL : (PresetTour)Enum.Parse(typeof(PresetTour), (string)info["GoToIfAlarmType"]);
                }
                if (info.Table.Columns.Contains("PauseIfTourStoped"))
                {
                    if (con.Camera.ActionOnPTZEvent == null)
                        con.Camera.ActionOnPTZEvent = new PTZAction();
                    // The (int) casts here and below need the cell to hold a boxed Int32. Any
                    // other numeric type throws an InvalidCastException.
                    con.Camera.ActionOnPTZEvent.PauseIfTourStoped = (info["PauseIfTourStoped"] == DBNull.Value ? 0 : (int)info["PauseIfTourStoped"]); ;
                }
                if (info.Table.Columns.Contains("GoToIfAlarmNum"))
                {
                    if (con.Camera.ActionOnPTZEvent == null)
                        con.Camera.ActionOnPTZEvent = new PTZAction();
                    con.Camera.ActionOnPTZEvent.GoToIfAlarmNum = (info["GoToIfAlarmNum"] == DBNull.Value ? 0 : (int)info["GoToIfAlarmNum"]);

                }
                if (info.Table.Columns.Contains("Profile"))
                {
                    info["Profile"] = info["Profile"] == DBNull.Value ? "" : (string)info["Profile"];
                    if (con.Camera.conString.ProfileKey != (string)info["Profile"])
                        con.Camera.conString.ProfileKey = (string)info["Profile"];
                }
                if (info.Table.Columns.Contains("MultyScreenProfile"))
                {
                    // An empty screen profile takes the connection's profile key in both the row
                    // and the camera. A differing non-empty value is overwritten in the row by the
                    // camera's value, so here the camera wins.
                    if (info["MultyScreenProfile"] == DBNull.Value || ((string)info["MultyScreenProfile"]) == "")
                    {
                        info["MultyScreenProfile"] = con.Camera.conString.ProfileKey;
                        con.Camera.DisplayOnMultyScreenProfileKey = con.Camera.conString.ProfileKey;
                    }
                    else if (con.Camera.DisplayOnMultyScreenProfileKey != (string)info["MultyScreenProfile"])
                        info["MultyScreenProfile"] = con.Camera.DisplayOnMultyScreenProfileKey;
                }
                if (info.Table.Columns.Contains("FullScreenProfile"))
                {
                    if (info["FullScreenProfile"] == DBNull.Value || ((string)info["FullScreenProfile"]) == "")
                    {
                        info["FullScreenProfile"] = con.Camera.conString.ProfileKey;
                        con.Camera.DisplayOnFullScreenProfileKey = con.Camera.conString.ProfileKey;
                    }
                    else if (con.Camera.DisplayOnFullScreenProfileKey != (string)info["FullScreenProfile"])
                        info["FullScreenProfile"] = con.Camera.DisplayOnFullScreenProfileKey;
                }
                if (info.Table.Columns.Contains("RTSPPORT"))
                {
                    // A null RTSP port becomes 554 in the row. A changed value updates the camera
                    // without requesting a reconnect.
                    info["RTSPPORT"] = info["RTSPPORT"] == DBNull.Value ? (UInt16)554 : Convert.ToUInt16(info["RTSPPORT"]);
                    if (con.Camera.conString.RtspPort != Convert.ToUInt16(info["RTSPPORT"]))
                        con.Camera.conString.RtspPort = Convert.ToUInt16(info["RTSPPORT"]);
                }
            }
        }

        void connection_TourStoped(IAMCamera sender)
        {
            OnAnyTourStoped(sender);
        }

        void connection_TourStarted(IAMCamera sender, int tourNum)
        {
            OnAnyTourStarted(sender, tourNum);
        }

        /// <summary>
        /// A camera with ID 0 has not been numbered, so it counts as absent. Otherwise the result
        /// depends on whether any row has that CameraID.
        /// </summary>
        public bool CheckConnectionInTable(CamConnection connection)
        {
            if (cameraListData != null && connection != null && connection.Camera != null)
            {
                if (connection.Camera.CameraID == 0) return false;
                else
                    lock (cameraListData)
                        return cameraListData.Any("CameraID=" + Convert.ToString(connection.Camera.CameraID));
            }
            return false;

        }

        public DataRow GetRowFromConnection(CamConnection con)
        {
            if (con != null)
                return GetRowFromCamera(con.Camera);
            return null;
        }



        /// <summary>
        /// Parses each row's MacAddress text back to bytes and compares the bytes. It takes no lock
        /// itself; UpdateDeviceSettings calls it while holding the table lock.
        /// </summary>
        public List<DataRow> GetRowsByMacAdress(byte[] mac)
        {
            return cameraListData.Select()
                .Where(row => ToolsClass.CompareMac(mac, MACAddress.StringToMacAddress(row["MacAddress"].ToString())))
                .ToList<DataRow>();
        }

        /// <summary>
        /// Skips deleted and detached rows, whose values cannot be read in the normal way, and
        /// returns the first row with the same CameraID. A camera with ID 0 matches the first row
        /// whose ID is 0 or missing.
        /// </summary>
        public DataRow GetRowFromCamera(IAMCamera device)
        {
            if (device != null)
            {
                foreach (DataRow row in cameraListData.Rows)
                {
                    if (row.RowState.In(DataRowState.Deleted, DataRowState.Detached)) continue;
                    if (device.CameraID == row.GetValueOrDefault<int>("CameraID", 0))
                        return row;
                }
            }
            return null;
        }

        void OnAnyTourStarted(IAMCamera sender, int tourNum)
        {
            if (tourStartedHandlers != null)
                tourStartedHandlers(sender, tourNum);
        }

        void OnAnyTourStoped(IAMCamera sender)
        {
            if (tourStopedHandlers != null)
                tourStopedHandlers(sender);
        }


        /// <summary>
        /// Disposes each connection in turn. A failure is published and the loop continues. The
        /// list is not cleared and the tour handlers stay attached.
        /// </summary>
        public void Dispose()
        {
            for (int i = 0; i < connectionList.Count; i++)
            {
                try
                {
                    connectionList[i].Dispose();
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception e)
                {
                    ExceptionManager.Publish(e);
                }
            }
        }
    }
}
