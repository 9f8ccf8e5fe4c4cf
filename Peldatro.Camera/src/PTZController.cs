/*
 * Keeps PTZ presets, tours, the presets in each tour, and washer settings for each camera in a
 * settings database, and uses them to move cameras. The constructor creates any missing tables
 * under a static lock. GetData then loads a camera's rows, filtered by its MAC address string and
 * channel, into a DataSet and keeps a copy in cam.PresetConfig; SetData writes a DataSet's pending
 * row changes back. The tour and preset commands read cam.PresetConfig, loading it through GetData
 * when it is null, then call cam.StartTour or cam.ptzCtrl.GoToPreset. Washer settings are cached
 * in a static list that is reloaded on the next lookup after any insert, update or delete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using DBManager;
using VideoSource;

namespace Peldatro.Camera
{
	/// <summary>
	/// The database manager, the lock, the washer cache and its dirty flag are all static, so every
	/// instance shares them and a new instance replaces dbMan for the others.
	/// </summary>
	public class PTZController : IPTZController
	{
		#region PresetTourFields

		/// <summary>
		/// Column list for the Preset table. PID is filled from generator GEN_Preset on insert, but
		/// SetData and GetData find rows by NumP together with MACADDRESS and CHANNEL. The same
		/// string is checked against the live table on every construction.
		/// </summary>
		private static string presetTableFields =
			"PID INTEGER NOT NULL PRIMARY KEY," +
			"NumP Integer," +
			"PresetNAME VARCHAR(250)," +
			" WaitTime integer," +
			"PresetByDefault smallint," +
			"ButtonNum integer,"+
		    "MACADDRESS VARCHAR(30), " +
		    "CHANNEL INTEGER";


		/// <summary>
		/// Column list for the Tour table; TID comes from GEN_Tour, and rows are found by NumT plus
		/// MACADDRESS and CHANNEL.
		/// </summary>
		private static string tourTableFields =
			"TID INTEGER NOT NULL PRIMARY KEY," +
			"NumT Integer," +
			"TourNAME VARCHAR(250)," +
			"byDefault SMALLINT"+
            ",MACADDRESS VARCHAR(30)" +
            ",autoRun SMALLINT" +
            ", CHANNEL INTEGER";

		/// <summary>
		/// Links presets to tours: one row per preset in a tour, with PresetOrder giving its
		/// position. There is no id column, so no generator is created for this table.
		/// </summary>
		private static string presetTourTableFields =
		   "NumP INTEGER NOT NULL," +
		   " NumT INTEGER NOT NULL," +
		   "PresetOrder INTEGER," +
		   "WaitTime INTEGER,"+
           "MACADDRESS VARCHAR(30), " +
           "CHANNEL INTEGER";

        #endregion

        #region PTZControllerWasherFields


        /// <summary>
        /// Column list for the washer table; WID comes from GEN_washer and is the key used by the
        /// update and delete methods.
        /// </summary>
        private const string washerTableFields =
            "WID INTEGER NOT NULL PRIMARY KEY," +
			" NumP Integer," +
            "washerDelay integer,"+
            " washerDuration integer,"+
            " washerQuanto integer,"+
            " washerInterval integer,"+
            "brushDelay integer,"+
            " brushDuration integer," +
            "MACADDRESS VARCHAR(30), " +
            "CHANNEL INTEGER";
        /// <summary>
        /// Used both as the table name and, through CheckTable, as the suffix of the generator name
        /// GEN_washer.
        /// </summary>
        protected const string washerTableName = "washer";
        public string WasherTableName
        {
            get { return washerTableName; }
        }
        /// <summary>
        /// Full path of the settings database file, set once by Init and passed to every Connect
        /// call.
        /// </summary>
        protected string dbPath { get; set; }



        #endregion

        #region PrivateVariables

        /// <summary>
        /// Replaced by each constructor call while it holds the lock; the other methods use
        /// whatever instance was stored last.
        /// </summary>
        protected static DBManager.DBManager dbMan = null;
		// data base manager object

        private static object ptzControllerLockObject = new object();

        /// <summary>
        /// Starts true, so the first washer lookup loads the table. The insert, update and delete
        /// methods set it again so the next lookup reloads.
        /// </summary>
        private static bool isChangeWasherConfigurations = true;
        /// <summary>
        /// Washer rows for every camera, filled by the private GetWasherConfiguration and searched
        /// in memory by MAC and channel.
        /// </summary>
        private static ICollection<WasherConfiguration> washerConfigurations = new List<WasherConfiguration>();

        #endregion
        
        public PTZController()
		{
			// Builds the path, creates the database if needed and checks every table; failures
			// surface as PTZControllerInitException.
			Init();
		}
		private void Init()
		{
            // Falls back to the folder of the running assembly when no settings path is set.
            dbPath = Peldatro.ApplicationEnviroment.ApplicationEnviroment.SettingsPath ?? System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // For example, a settings path of C:\App gives C:\App\DB\Settings.FDB.
            dbPath = System.IO.Path.Combine(dbPath, "DB", "Settings.FDB");

            // Holds the shared lock for the whole setup so no other call can use dbMan while it is
            // replaced and the tables are created.
            lock (ptzControllerLockObject)
            {
            dbMan = new DBManager.DBManager(dbPath);

			try
			{
                // Called on every start, before connecting, so the connection has a file to open.
                DBManager.DBManager.CreateDB(dbPath, "", "");

				// try to connect to db
                dbMan.Connect(dbPath, "");

				//Create tables

				if (!dbMan.ExistsTable("Preset"))
					if (dbMan.TransactBegin() == 0)
						if (dbMan.QuerryExecuteVoid("CREATE GENERATOR GEN_Preset", null) == 0)
							if (dbMan.QuerryExecuteVoid("SET GENERATOR GEN_Preset TO 0", null) == 0)
								if (dbMan.QuerryExecuteVoid("create table Preset(" + presetTableFields + ")", null) == 0)
									if (dbMan.QuerryExecuteVoid("create index idxPID on Preset(PID)", null) == 0)
									{
										// Reached only when every nested step returned 0. Each
										// step runs only if the one before it succeeded.
										dbMan.TransactCommit();
									}

				// Runs whether the table already existed or was just created, so an existing table
				// is compared with the current column list.
				dbMan.CheckTableStructure("Preset", presetTableFields);

				if (!dbMan.ExistsTable("Tour"))
					if (dbMan.TransactBegin() == 0)
						if (dbMan.QuerryExecuteVoid("CREATE GENERATOR GEN_Tour", null) == 0)
							if (dbMan.QuerryExecuteVoid("SET GENERATOR GEN_Tour TO 0", null) == 0)
								if (dbMan.QuerryExecuteVoid("create table Tour(" + tourTableFields + ")", null) == 0)
									if (dbMan.QuerryExecuteVoid("create index idxTID on Tour(TID)", null) == 0)
									{
										dbMan.TransactCommit();
									}

				dbMan.CheckTableStructure("Tour", tourTableFields);

				// Creates the table and one index on NumP and one on NumT, which are the columns
				// that link a row to a preset and to a tour.
				if (!dbMan.ExistsTable("PresetTour"))
					if (dbMan.TransactBegin() == 0)
						if (dbMan.QuerryExecuteVoid("create table PresetTour(" + presetTourTableFields + ")", null) == 0)
							if (dbMan.QuerryExecuteVoid("create index idxPTPID on PresetTour(NumP)", null) == 0)
								if (dbMan.QuerryExecuteVoid("create index idxPTTID on PresetTour(NumT)", null) == 0)
								{
									dbMan.TransactCommit();
								}

                dbMan.CheckTableStructure("PresetTour", presetTourTableFields);

                // The washer table goes through the shared helper, which also rolls back when a
                // step fails.
                CheckTable(washerTableName, washerTableFields, "WID");
			}
			catch (ThreadAbortException)
			{
				// A thread abort during setup ends the constructor quietly; the connection is
				// still closed by the finally block.
				return;
			}
			catch (Exception e)
			{
				// Any other failure is wrapped so callers can catch one exception type for
				// initialisation.
				throw new PTZControllerInitException(e);
			}
            finally
            {
                // The connection is closed after setup. Later methods reconnect, either explicitly
                // or through the WithConnect query.
                if (dbMan != null)
                    dbMan.Disconnect();
            }
            }

		}

        /// <summary>
        /// Generic create-and-check for a table with a generator and one index. For tableName
        /// "washer" and indexColumn "WID" it runs CREATE GENERATOR GEN_washer, sets it to 0,
        /// creates the table and runs "create index idxWID on washer(WID)". It commits only if all
        /// four return 0, and otherwise rolls back. The caller must already be connected and hold
        /// the lock.
        /// </summary>
        private static void CheckTable(string tableName, string tableFields, string indexColumn)
        {
            if (!dbMan.ExistsTable(tableName))
                if (dbMan.TransactBegin() == 0)
                {
                    if (dbMan.QuerryExecuteVoid(string.Format("CREATE GENERATOR GEN_{0}", tableName), null) == 0 &&
                        dbMan.QuerryExecuteVoid(string.Format("SET GENERATOR GEN_{0} TO 0", tableName), null) == 0 &&
                        dbMan.QuerryExecuteVoid(string.Format("create table {0}({1})", tableName, tableFields), null) == 0 &&
                        dbMan.QuerryExecuteVoid(string.Format("create index idx{1} on {0}({1})", tableName, indexColumn), null) == 0)
                    {
                        dbMan.TransactCommit();
                    }
                    else
                    {
                        dbMan.TransactRollBack();
                    }
                }

            // Runs even when the table already existed, so column checks happen on every start.
            dbMan.CheckTableStructure(tableName, tableFields);
        }

        /// <summary>
        /// Appends the camera's Preset, Tour and PresetTour rows to inDS, each ordered by its
        /// number or PresetOrder, and stores a copy of the whole DataSet in cam.PresetConfig.
        /// </summary>
        public void GetData(DataSet inDS, IAMCamera cam)
        {

            try
            {
                // The MAC bytes become a dash-separated string; that string and the channel are
                // the filter for every query below.
                string MAC = MACAddress.MacAddressToString(cam.MacAddress, "-");

                // The exception names inDS when it is null and cam.MacAddress otherwise, including
                // the case of an empty MAC string.
                if (inDS == null || cam.MacAddress == null || MAC == "")
                    throw new PTZControllerGetDataException(new WrongDataException(inDS == null ? "inDS" : "cam.MacAddress", "PTZController.GetData"));

                // All three selects and the cache update run under the shared lock, so SetData
                // cannot change the tables in between.
                lock (ptzControllerLockObject)
                {
                    // select a Preset table and clone its structure into inDS.Tables
                    DataSet result = dbMan.QuerryExecuteSellectWithConnect("select * from Preset where (MACADDRESS=? and CHANNEL=?) order by NumP", new object[] {MAC, cam.conString.channel});
                    // A null result skips that table, so inDS may lack it. Later lookups by that
                    // table name then fail.
                    if (result != null)
                        {
                            // The result table is renamed so its schema can be cloned under the
                            // name used by the other methods.
                            result.Tables[0].TableName = "Preset";
                            // The schema is cloned only when inDS lacks the table. Any rows
                            // already in inDS stay, and the fetched rows are added after them.
                            if (!inDS.Tables.Contains("Preset"))
                                inDS.Tables.Add(result.Tables[0].Clone());
                            // ImportRow keeps each row's state, so rows fresh from the select
                            // arrive Unchanged and only later edits are written back by SetData.
                            for (int i = 0; i < result.Tables[0].Rows.Count; i++)
                                inDS.Tables["Preset"].ImportRow(result.Tables[0].Rows[i]);
                        }

                    // select a Tour table and clone its structure into inDS.Tables
                    result = dbMan.QuerryExecuteSellectWithConnect("select * from Tour where (MACADDRESS=? and CHANNEL=?) order by NumT", new object[] { MAC, cam.conString.channel});
                    if (result != null)
                        {
                            result.Tables[0].TableName = "Tour";
                            if (!inDS.Tables.Contains("Tour"))
                                inDS.Tables.Add(result.Tables[0].Clone());
                            for (int i = 0; i < result.Tables[0].Rows.Count; i++)
                                inDS.Tables["Tour"].ImportRow(result.Tables[0].Rows[i]);
                        }

                    // select a PresetTour table and clone its structure into inDS.Tables
                    result = dbMan.QuerryExecuteSellectWithConnect("select * from PresetTour where (MACADDRESS=? and CHANNEL=?) order by PresetOrder ", new object[] { MAC, cam.conString.channel});
                    if (result != null)
                        {
                            result.Tables[0].TableName = "PresetTour";
                            if (!inDS.Tables.Contains("PresetTour"))
                                inDS.Tables.Add(result.Tables[0].Clone());
                            
                            for (int i = 0; i < result.Tables[0].Rows.Count; i++)
                                inDS.Tables["PresetTour"].ImportRow(result.Tables[0].Rows[i]);
                        }
                    // Stores a copy, so later edits to inDS do not change the camera's cached
                    // configuration until SetData stores its own copy.
                    cam.PresetConfig = inDS.Copy();
                }

            }
            catch (ThreadAbortException)
            {
                // A thread abort leaves inDS partly filled and the camera's cache unchanged.
                return;
            }
            catch (Exception e)
            {
                // Wraps every other failure, including the validation exception thrown above,
                // which then arrives wrapped twice.
                throw new PTZControllerGetDataException(e);
            }
        }

	    /// <summary>
	    /// Single-table form of the import pattern in GetData: it runs the query, renames the
	    /// result to tableName, clones the schema into inDS if missing, then imports every row.
	    /// </summary>
	    private static void GetDataFromTable(DataSet inDS, string tableName, string querry, object[] querryParam)
	    {
	        if(querry == null) throw new ArgumentNullException("querry");
            if(inDS == null) throw new ArgumentNullException("inDS");

            DataSet result;
            // The lock is held only for the query; the import into inDS runs outside it.
            lock (ptzControllerLockObject)
                result = dbMan.QuerryExecuteSellectWithConnect(querry, querryParam);
            // A null result leaves inDS untouched.
            if (result != null)
            {
                result.Tables[0].TableName = tableName;
                if (!inDS.Tables.Contains(tableName))
                    inDS.Tables.Add(result.Tables[0].Clone());
                // Rows are appended even when inDS already holds a table with that name.
                for (int i = 0; i < result.Tables[0].Rows.Count; i++)
                    inDS.Tables[tableName].ImportRow(result.Tables[0].Rows[i]);
            }
	    }

        
		
		/// <summary>
		/// Writes the pending changes in info back for one camera, in three transactions: Preset,
		/// then Tour, then PresetTour. It needs tables named Preset, Tour and PresetTour whose rows
		/// still carry their row states.
		/// </summary>
		public void SetData(DataSet info, IAMCamera cam)
		{
            lock (ptzControllerLockObject)
            {
                try
                {
                    string MAC = MACAddress.MacAddressToString(cam.MacAddress, "-");
                    // Connects explicitly because the plain QuerryExecuteVoid calls below do not
                    // open a connection themselves.
                    dbMan.Connect(dbPath, "");
                    DataTable deletedDT = new DataTable();
                    // Each table gets its own transaction, so a failure in a later table leaves
                    // the earlier commits in place.
                    dbMan.TransactBegin();//Update Preset
                    // GetChanges returns a copy that holds only the deleted rows, or null when
                    // there are none.
                    deletedDT = info.Tables["Preset"].GetChanges(DataRowState.Deleted);
                    if (deletedDT != null && deletedDT.Rows != null)
                    {
                        for (int i = 0; i < deletedDT.Rows.Count; i++)
                        {
                            // A deleted row's current values cannot be read, so RejectChanges is
                            // called on the copy to restore its original NumP for the delete. The
                            // rows in info stay deleted.
                            deletedDT.Rows[i].RejectChanges();
                            dbMan.QuerryExecuteVoid("delete from Preset where (NumP=? and MACADDRESS=? and CHANNEL=?)",
                            new object[] { deletedDT.Rows[i]["NumP"], MAC, cam.conString.channel }, -1);
                        }
                    }

                    // Added rows are inserted and modified rows updated. Deleted and unchanged
                    // rows match neither branch and are left alone.
                    foreach (DataRow dr in info.Tables["Preset"].Rows)
                    {
                        if (dr.RowState == DataRowState.Added)
                        {
                            // PID is taken from GEN_ID(GEN_Preset,1); the values come from the row
                            // and the camera.
                            dbMan.QuerryExecuteVoid("insert into preset (PID,NumP,PresetName,waitTime,PresetByDefault,ButtonNum,MACADDRESS,CHANNEL) values(GEN_ID(GEN_Preset,1),?,?,?,?,?,?,?)",
                                new object[] { dr["NumP"], dr["PresetName"], dr["waitTime"], dr["PresetByDefault"], dr["ButtonNum"], MAC, cam.conString.channel }, -1);
                        }
                        if (dr.RowState == DataRowState.Modified)
                        {
                            // The row is found by its current NumP, so NumP itself is never
                            // rewritten by an update.
                            dbMan.QuerryExecuteVoid("update Preset set PresetName=?, waitTime=?,PresetByDefault=?,ButtonNum=? where (NumP=? and MACADDRESS=? and CHANNEL=?)",
                                new object[] { dr["PresetName"], dr["waitTime"], dr["PresetByDefault"], dr["ButtonNum"], dr["NumP"], MAC, cam.conString.channel }, -1);
                        }
                    }
                    dbMan.TransactCommit();

                    dbMan.TransactBegin();//Update Tour
                    deletedDT = info.Tables["Tour"].GetChanges(DataRowState.Deleted);
                    if (deletedDT != null && deletedDT.Rows != null)
                    {
                        for (int i = 0; i < deletedDT.Rows.Count; i++)
                        {
                            deletedDT.Rows[i].RejectChanges();
                            // Same restore-then-delete step as for presets, keyed by NumT.
                            dbMan.QuerryExecuteVoid("delete from tour where (NumT=? and MACADDRESS=? and channel=?)",
                            new object[] { deletedDT.Rows[i]["NumT"], MAC, cam.conString.channel }, -1);
                        }
                    }
                    // DataTableCollection finds "tour" as "Tour" because name lookup ignores case
                    // when there is no exact match.
                    foreach (DataRow dr in info.Tables["tour"].Rows)
                    {
                        if (dr.RowState == DataRowState.Added)
                        {
                            dbMan.QuerryExecuteVoid("insert into tour (TID,NumT,TourNAME,byDefault,autoRun,MACADDRESS,CHANNEL) values(GEN_ID(GEN_Tour,1),?,?,?,?,?,?)",
                                new object[] { dr["NumT"], dr["TourName"], dr["byDefault"], dr["autoRun"], MAC, cam.conString.channel }, -1);
                        }
                        else if (dr.RowState == DataRowState.Modified)
                        {
                            dbMan.QuerryExecuteVoid("update tour set TourName=?, byDefault=?, autoRun=? where (NumT=? and MACADDRESS=? and CHANNEL=?)",
                                new object[] { dr["TourName"], dr["byDefault"], dr["autoRun"], dr["NumT"], MAC, cam.conString.channel }, -1);
                        }
                    }
                    dbMan.TransactCommit();

                    // PresetTour is replaced as a whole: all of the camera's rows are deleted and
                    // every row in info that is not deleted is inserted again, unchanged rows
                    // included. Tour membership and order therefore come only from info.
                    dbMan.TransactBegin();//Update PresetTour
                    dbMan.QuerryExecuteVoid("delete from presettour where (MACADDRESS=? and CHANNEL=?)" ,
                        new object[] {MAC, cam.conString.channel}, -1);
                    foreach (DataRow dr in info.Tables["presettour"].Rows)
                    {
                        if (dr.RowState != DataRowState.Deleted)
                        {
                            dbMan.QuerryExecuteVoid("insert into PresetTour (NUMP,NUMT,PRESETORDER,WAITTIME,MACADDRESS,CHANNEL) values(?,?,?,?,?,?)",
                                new object[] { dr["NumP"], dr["NumT"], dr["presetOrder"], dr["waitTime"], MAC, cam.conString.channel }, -1);
                        }
                    }
                    // After the last commit the camera's cache is replaced. info is not accepted
                    // first, so the copy keeps the Added, Modified and Deleted states of its rows.
                    dbMan.TransactCommit();
                    cam.PresetConfig = info.Copy();
                }
                catch (ThreadAbortException)
                {
                    // After an abort the connection is still closed in finally, and transactions
                    // already committed stay in place.
                    return;
                }
                catch (Exception e)
                {
                    throw new PTZControllerSetDataException(e);
                }
                finally
                {
                    // Runs for success, abort and failure alike, so no call leaves the shared
                    // connection open.
                    if (dbMan != null)
                        dbMan.Disconnect();
                }
            }
		}

        /// <summary>
        /// Loads the washer rows of every camera and turns each one into a WasherConfiguration
        /// built with this instance's shared options.
        /// </summary>
        private ICollection<WasherConfiguration> GetWasherConfiguration()
        {
            DataSet ds;
            lock (ptzControllerLockObject)
                ds = dbMan.QuerryExecuteSellectWithConnect(string.Format("select * from {0}", washerTableName), new object[0]);
            // The result table is looked up by the name "Table"; the list is sized to its row
            // count.
            var washerConfigs = new List<WasherConfiguration>(ds.Tables["Table"].Rows.Count);
            for (int i = 0; i < ds.Tables["Table"].Rows.Count; i++)
            {
                washerConfigs.Add(WasherConfiguration.CreateWasherOptionsFromRow(ds.Tables["Table"].Rows[i], washerConfigurationOptions));
            }
            return washerConfigs;
        }

        /// <summary>
        /// Returns the cached washer settings for the camera, or null when none match its MAC
        /// string and channel.
        /// </summary>
        public virtual WasherConfiguration GetWasherConfiguration(IAMCamera cam)
        {
            if(cam == null) throw new ArgumentNullException("cam");

            lock (ptzControllerLockObject)
            {
                // Reloads the whole table only when a write has set the flag since the last load,
                // then clears the flag.
                if (isChangeWasherConfigurations)
                {
                    washerConfigurations = GetWasherConfiguration();
                    isChangeWasherConfigurations = false;
                }

                // When several rows match the same camera, the first in the loaded list is
                // returned; the select has no ORDER BY.
                return washerConfigurations.FirstOrDefault(
                    o => o.MACADDRESS == MACAddress.MacAddressToString(cam.MacAddress, "-") && o.CHANNEL == cam.conString.channel);
            }
        }

		/// <summary>
		/// Deletes one washer row by its WID, whatever the camera.
		/// </summary>
		public virtual void DellWasherOptions(WasherConfiguration opt)
		{
		    if(opt == null) throw new ArgumentNullException("opt");
            lock (ptzControllerLockObject)
            {
                try
                {
                    dbMan.Connect(dbPath, "");
                    dbMan.QuerryExecuteVoid(string.Format("delete from {0} where WID=?", washerTableName), new object[] { opt.WID }, -1);
                }
                finally
                {
                    if (dbMan != null) dbMan.Disconnect();
                    // The flag is set in finally, so the cache is reloaded on the next lookup even
                    // after a failed delete.
                    isChangeWasherConfigurations = true;
                }
            }
		}

        public virtual WasherConfiguration CreateNewWasherOptions(IAMCamera cam)
        {
            // Default values in argument order: NumP 1, washerDelay 2500, washerDuration 500,
            // washerQuanto 2, washerInterval 1000, brushDelay 2500, brushDuration 1500.
            return CreateNewWasherOptions(cam, 1, 2500, 500, 2, 1000, 2500, 1500);
        }

        

        public virtual WasherConfiguration CreateNewWasherOptions(IAMCamera cam, int NumP, int WasherDelay, int WasherDuration, int WasherQuanto, int WasherInterval, int BrushDelay, int BrushDuration)
        {
            // Options come through the virtual GetWasherConfigurationOptions, so a subclass can
            // supply options per camera.
            return CreateNewWasherOptions(cam, NumP, WasherDelay, WasherDuration, WasherQuanto, WasherInterval, BrushDelay, BrushDuration, GetWasherConfigurationOptions(cam));
        }

		/// <summary>
		/// Inserts a washer row for the camera, then reads it back in the same connection.
		/// </summary>
		public virtual WasherConfiguration CreateNewWasherOptions(IAMCamera cam, int NumP, int WasherDelay, int WasherDuration, int WasherQuanto, int WasherInterval, int BrushDelay, int BrushDuration, WasherConfigurationOptions options)
		{
		    lock (ptzControllerLockObject)
		    {
		        try
		        {
		            // Connects explicitly because both the insert and the following plain select
		            // run on this connection.
		            dbMan.Connect(dbPath, "");
		            dbMan.QuerryExecuteVoid(
		                string.Format("insert into {0} (WID, NumP,washerDelay, washerDuration, washerQuanto, washerInterval,brushDelay, brushDuration,MACADDRESS, CHANNEL) values(GEN_ID(GEN_{0},1),?,?,?,?,?,?,?,?,?)", washerTableName),
		                new object[]
		                {
		                    NumP,
		                    WasherDelay,
		                    WasherDuration,
		                    WasherQuanto,
		                    WasherInterval,
		                    BrushDelay,
		                    BrushDuration,
		                    MACAddress.MacAddressToString(cam.MacAddress, "-"),
		                    cam.conString.channel
		                }, -1);

		            // Orders the camera's rows by WID descending and takes the first. Since WID
		            // comes from an increasing generator, that is normally the row just inserted.
		            return WasherConfiguration.CreateWasherOptionsFromRow(((DataSet)dbMan.QuerryExecuteSellect(
		                string.Format("select * from {0} where (MACADDRESS=? and CHANNEL=?) order by WID desc", washerTableName),
		                new object[] { MACAddress.MacAddressToString(cam.MacAddress, "-"), cam.conString.channel })).Tables["Table"].Rows[0], options);
		        }
		        finally
		        {
		            if (dbMan != null) dbMan.Disconnect();
		            // Marks the cache stale whether the insert succeeded or not.
		            isChangeWasherConfigurations = true;
		        }
		    }
		}

		/// <summary>
		/// Updates every setting of the row with opt.WID. The MAC address and channel of that row
		/// are not changed.
		/// </summary>
		public virtual void SaveWasherOptions(WasherConfiguration opt)
		{
            if (opt == null) throw new ArgumentNullException("opt");
            lock (ptzControllerLockObject)
            {
                try
                {
                    dbMan.Connect(dbPath, "");
                    dbMan.QuerryExecuteVoid(string.Format("update {0} set NumP=?, washerDelay=?, washerDuration=?, washerQuanto=?, washerInterval=?,brushDelay=?, brushDuration=? where WID=?", washerTableName),
                        new object[] { opt.NumP, opt.WasherDelay, opt.WasherDuration, opt.WasherQuanto, opt.WasherInterval, opt.BrushDelay, opt.BrushDuration, opt.WID }, -1);
                }
                finally
                {
                    if (dbMan != null) dbMan.Disconnect();
                    // Marks the cache stale even if the update threw.
                    isChangeWasherConfigurations = true;
                }
            }
		}

        /// <summary>
        /// Ignores cam and returns this instance's single options object; subclasses can override
        /// to vary it.
        /// </summary>
        public virtual WasherConfigurationOptions GetWasherConfigurationOptions(IAMCamera cam)
        {
            return washerConfigurationOptions;
        }

        /// <summary>
        /// Built once per instance and passed into every WasherConfiguration this instance creates
        /// or loads.
        /// </summary>
        private WasherConfigurationOptions washerConfigurationOptions = new WasherConfigurationOptions(
            true, 1, 100, 1, 1,
            true, 2500, 600000000, 100, 2500,
            true, 100, 600000000, 100, 500,
            true, 1, 10, 1, 2,
            true, 100, 600000000, 100, 1000,
            true, 2500, 600000000, 100, 3000,
            true, 100, 600000000, 100, 1500
            );

        #region PTourAndPresetControl
        //Tour/Preset start
        public void StartTour (IAMCamera cam, int tourNum)
		{
		    // Starts tour tourNum on the camera using its PresetTour rows in PresetOrder, and
		    // throws TourNotFoundException when the tour has no rows.
		    if (cam == null || cam.ptzCtrl == null)
		        throw new WrongDataException("cam", "PTZController.StartTour");

			try 
			{
			    // Loads the camera's configuration only when nothing is cached; otherwise
			    // cam.PresetConfig is used as it stands.
			    if (cam.PresetConfig == null)
			    {
			        var ds = new DataSet();
			        GetData(ds, cam);
			        cam.PresetConfig = ds;
			        if (ds == null)
			            throw new PTZControllerGetDataException();
			    }

				// For tourNum 3 the filter is "NUMT=3". Select without a row-state argument skips
				// deleted rows, so presets removed but not yet saved are not used.
				DataRow[] presets = cam.PresetConfig.Tables ["PresetTour"].Select("NUMT=" + Convert.ToString(tourNum), "PresetOrder asc");
				if(presets.Length != 0)
				{
                    cam.StartTour(presets, tourNum);
				}
				else
					throw new TourNotFoundException(tourNum, cam.conString);
			}
			catch (ThreadAbortException) 
			{
				return;
			}
			catch (Exception e)
			{
                  // Exceptions that already have this type pass through; anything else, including
                  // TourNotFoundException, is wrapped.
                  if (e is PTZControllerGetDataException) throw e;
				throw new PTZControllerGetDataException (e);
			}
		}
		
		/// <summary>
		/// Starts the first tour whose autoRun is 1, if any; when none is set it does nothing.
		/// </summary>
		public void AutorunTour(IAMCamera cam)
		{
            try
            {
                // A missing camera or PTZ control, or any exception while checking them, ends the
                // call silently rather than throwing.
                if (cam == null || cam.ptzCtrl == null)
                    return;
            }
            catch
            {
                return;
            }
            try 
			{
                if (cam.PresetConfig == null)
                {
                    var ds = new DataSet();
                    GetData(ds, cam);
                    cam.PresetConfig = ds;
                    if (ds == null)
                        throw new PTZControllerGetDataException();
                }
                // Only the first matching tour is started, in the order of the cached Tour rows.
                DataRow[] cameraTours = cam.PresetConfig.Tables["Tour"].Select("autoRun=1");
				if(cameraTours.Length != 0)
				{
                   // The cast unboxes NumT, so the column must hold an int; StartTour then does
                   // its own checks and lookup.
                   StartTour(cam, (int)cameraTours[0]["NumT"]);
				}
			}
			catch (ThreadAbortException) 
			{
				return;
			}
			catch (Exception e) 
			{
                if (e is PTZControllerGetDataException) throw e;
                throw new PTZControllerGetDataException(e);
			}
		}


        public void StopTour(IAMCamera cam)
        {
            // Passes straight to the camera; cam is not checked for null.
            cam.StopTour();
        }

        /// <summary>
        /// Starts the first tour marked byDefault=1. Both a missing default tour and a default tour
        /// with no presets throw WrongDataException, which the catch wraps.
        /// </summary>
        public void StartDefaultTour(IAMCamera cam)
		{
            if (cam == null || cam.ptzCtrl == null)
                throw new WrongDataException("cam", "PTZController.StartDefaultTour");

			try 
			{
				
                if (cam.PresetConfig == null)
                {
                    var ds = new DataSet();
                    GetData(ds, cam);
                    cam.PresetConfig = ds;
                }

                DataRow[] defaultTours = cam.PresetConfig.Tables["Tour"].Select("byDefault=1");
				if(defaultTours.Length != 0)
				{
                    // NumT is turned into text so it can be placed into the filter; for NumT 2 the
                    // filter is "NumT=2".
                    string TourNum = Convert.ToString(defaultTours[0]["NumT"]);
					DataRow[] presets = cam.PresetConfig.Tables["PresetTour"].Select("NumT=" + TourNum, "PresetOrder ASC");
					if(presets.Length != 0)
					{
                        cam.StartTour(presets, Convert.ToInt32(TourNum));
					}
					else
						throw new WrongDataException("DefaultTour", "PTZController.StartTour");
				}
				else
					throw new WrongDataException("DefaultTour", "PTZController.StartTour");
			}
			catch (ThreadAbortException) 
			{
				return;
			}
			catch (Exception e)
			{
				throw new PTZControllerGetDataException (e);
			}
		}
		
		/// <summary>
		/// Moves the camera to the first preset with PresetByDefault=1; when none is marked it does
		/// nothing.
		/// </summary>
		public void GoToDefaultPreset(IAMCamera cam)
		{
            if (cam == null || cam.ptzCtrl == null)
                throw new WrongDataException("cam", "PTZController.GoToDefaultPreset");

			try 
			{
			
			    if (cam.PresetConfig == null)
			    {
			        var ds = new DataSet();
			        GetData(ds, cam);
			        cam.PresetConfig = ds;
			        if (ds == null)
			            throw new PTZControllerGetDataException();
			    }

                DataRow[] defaultPreset = cam.PresetConfig.Tables["Preset"].Select("PresetByDefault=1");
				if(defaultPreset.Length != 0)
				{
                    // The preset number sent to the PTZ control is the stored NumP.
                    int PrNum = Convert.ToInt32(defaultPreset[0]["NumP"]);
					cam.ptzCtrl.GoToPreset(PrNum);
				}
			}
			catch (ThreadAbortException) 
			{
				return;
			}
            catch (Exception e)
            {
                if (e is PTZControllerGetDataException) throw e;
                throw new PTZControllerGetDataException(e);
            }
		}
		
		/// <summary>
		/// Lists the camera's tours with name, number and default flag. It returns an empty list
		/// when the camera has no PTZ control and null after a thread abort.
		/// </summary>
		public List <TourDescription> GetTourNameList(IAMCamera cam)
		{
		    if(cam == null) throw new WrongDataException("cam", "PTZController.StartTour");

            if(cam.ptzCtrl == null)
                return new List<TourDescription>();

			try 
			{
				List<TourDescription> result = new List<TourDescription>();

                if (cam.PresetConfig == null)
                {
                    var ds = new DataSet();
                    GetData(ds, cam);
                    cam.PresetConfig = ds;
                }
                foreach (DataRow row in cam.PresetConfig.Tables["Tour"].Rows)
				{
					// Iterating Rows, unlike Select, includes deleted rows, so they are skipped
					// here. Both sides of the non-short-circuit & are evaluated, with the same
					// result as &&.
					if(row.RowState != System.Data.DataRowState.Deleted & row.RowState != System.Data.DataRowState.Detached)
					{
						TourDescription description = new TourDescription ();
						description.Name = row ["TourName"].ToString();
						// Only the value 1 counts as default; 0 or any other number gives false.
						if(Convert.ToInt32(row["BYDEFAULT"]) == 1)
							description.ByDefault = true;
						else
							description.ByDefault = false;

						description.NumT = Convert.ToInt32(row ["NUMT"]);

						result.Add (description);
					}
				}
				return result;
			}
			catch (ThreadAbortException) 
			{
				return null;
			}
			catch (Exception e)
			{
				throw new PTZControllerGetDataException (e);
			}
		}


		/// <summary>
		/// Lists the camera's presets as number and name pairs, skipping deleted rows.
		/// </summary>
		public List<PresetDescription> GetPresetNameList(IAMCamera cam)
		{
            if (cam == null) throw new WrongDataException("cam", "PTZController.StartTour");
            if(cam.ptzCtrl == null)
                return new List<PresetDescription>();

			try 
			{
				List<PresetDescription> result = new List<PresetDescription>();

				
                    if (cam.PresetConfig == null)
                    {
                        var ds = new DataSet();
                        GetData(ds, cam);
                        cam.PresetConfig = ds;
                    }
                    foreach (DataRow row in cam.PresetConfig.Tables["Preset"].Rows)
					{
						if(row.RowState != System.Data.DataRowState.Deleted & row.RowState != System.Data.DataRowState.Detached)
						{
							// The cast needs NumP to be stored as int. A DBNull name becomes null
							// through as string, and PresetDescription then shows
							// Messages.Undefined.
							result.Add (new PresetDescription((int)row["NumP"], row["PresetName"] as string));
						}
					}
				return result;
			}
			catch (ThreadAbortException) 
			{
				return null;
			}
			catch (Exception e)
			{
				throw new PTZControllerGetDataException (e);
			}
		}
		
		/// <summary>
		/// Moves to PresetNum only if the camera's cached Preset table has a row with that NumP; an
		/// unknown number does nothing.
		/// </summary>
		public void GoToPreset(IAMCamera cam, int PresetNum)
		{
            if (cam == null || cam.ptzCtrl == null)
                throw new WrongDataException("cam", "PTZController.GoToDefaultPreset");

			try 
			{

                if (cam.PresetConfig == null)
			    {
			        var ds = new DataSet();
			        GetData(ds, cam);
			        cam.PresetConfig = ds;
			    }

                DataRow[] presets = cam.PresetConfig.Tables["Preset"].Select("NumP=" + Convert.ToString(PresetNum));
				if(presets.Length != 0)
				{
					// The NumP read from the row equals PresetNum, since the filter matched it.
					int PrNum = Convert.ToInt32(presets[0]["NumP"]);
					cam.ptzCtrl.GoToPreset(PrNum);
				}
			}
			catch (ThreadAbortException) 
			{
				return;
			}
            catch (Exception e)
            {
                throw new PTZControllerGetDataException(e);
            }
		}

        /// <summary>
        /// Maps a button to a preset: for ButtonNum 4 the filter is "ButtonNum=4", and the camera
        /// moves to the first match's NumP. An unassigned button does nothing.
        /// </summary>
        public void GoToPresetFromButton(IAMCamera cam, int ButtonNum)
        {
            if (cam == null || cam.ptzCtrl == null)
                throw new WrongDataException("cam", "PTZController.GoToPresetFromButton");

            try
            {
                if (cam.PresetConfig == null)
                {
                    var ds = new DataSet();
                    GetData(ds, cam);
                    cam.PresetConfig = ds;
                }

                DataRow[] presets = cam.PresetConfig.Tables["Preset"].Select("ButtonNum=" + Convert.ToString(ButtonNum));
                if (presets.Length != 0)
                {
                    int PrNum = Convert.ToInt32(presets[0]["NumP"]);
                    cam.ptzCtrl.GoToPreset(PrNum);
                }
            }
            catch (ThreadAbortException)
            {
                return;
            }
            catch (Exception e)
            {
                throw new PTZControllerGetDataException(e);
            }
        }

        /// <summary>
        /// A tour counts as available only when PresetTour has at least one row for NumT; a Tour
        /// row with no presets gives false.
        /// </summary>
        public bool TourIsAvaliable (IAMCamera cam, int NumT)
		{
            if (cam == null) throw new WrongDataException("cam", "PTZController.StartTour");
            if(cam.ptzCtrl == null) 
                return false;

			try
			{
                if (cam.PresetConfig == null)
                {
                    var ds = new DataSet();
                    GetData(ds, cam);
                    cam.PresetConfig = ds;
                }
                if (cam.PresetConfig.Tables["PresetTour"].Select("NUMT=" + Convert.ToString(NumT)).Length != 0)
                    return true;
                return false;
            }
			catch (ThreadAbortException) 
			{
				return false;
			}
			catch (Exception e)
			{
				throw new PTZControllerGetDataException (e);
			}
		}

        /// <summary>
        /// Returns the ButtonNum of each non-deleted preset that has one, in row order. Duplicate
        /// numbers are kept.
        /// </summary>
        public List<int> GetAvalibleButtonForCamera (IAMCamera cam)
		{
            if (cam == null) throw new WrongDataException("cam", "PTZController.GetAvalibleButtonForCamera");
            if(cam.ptzCtrl == null)
                return new List<int>();
			try 
			{
                if (cam.PresetConfig == null)
                {
                    var ds = new DataSet();
                    GetData(ds, cam);
                    cam.PresetConfig = ds;
                }
				List<int> buttons = new List<int>();
				if (cam.PresetConfig != null)
				{

					foreach(DataRow row in cam.PresetConfig.Tables["Preset"].Rows)
					{
						if(row.RowState != System.Data.DataRowState.Deleted && !row.IsNull("ButtonNum"))
						{
							// The cast needs ButtonNum to be stored as int.
							buttons.Add ((int)row ["ButtonNum"]);
						}
					}
				}
				
				
				return buttons;
			}
			catch (ThreadAbortException) 
			{
				return null;
			}
			catch (Exception e)
			{
				// Failures here use a separate exception type that carries the camera's connection
				// string.
				throw new AvaliblePresetButtonControllerGetDataException (cam.conString, e);
			}
		}

		
		#endregion
        /// <summary>
        /// Returns "washer" for any argument.
        /// </summary>
        public string CreateWasherActionID(WasherConfiguration washerOptions)
        {
            return washerTableName;
        }
    }


    #region Classes PresetTourControllerEx

    /// <summary>
    /// Plain holder for one row of GetTourNameList; the default is an empty name, number 0 and not
    /// default.
    /// </summary>
    public class TourDescription
    {
        private string name = "";
        private int numt = 0;
        private bool byDefault = false;
        public string Name { get { return name; } set { name = value; } }
        public int NumT { get { return numt; } set { numt = value; } }
        public bool ByDefault { get { return byDefault; } set { byDefault = value; } }

        /// <summary>
        /// Returns the tour name so the object can be shown directly in a list.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Preset number and name pair returned by GetPresetNameList. The number is nullable so an
    /// instance can stand for no preset.
    /// </summary>
    public class PresetDescription : ICloneable
    {

        private string name;
        /// <summary>
        /// A null or empty name is shown as Messages.Undefined; the stored field stays as given.
        /// </summary>
        public string Name { get { return string.IsNullOrEmpty(name) ? Messages.Undefined : name; } }
        public int? NumP { get; private set; }
        /// <summary>
        /// Both arguments are optional, so new PresetDescription() has no number and an Undefined
        /// name.
        /// </summary>
        public PresetDescription(int? nump = null, string name = null)
        {
            NumP = nump;
            this.name = name;
        }

        public override string ToString()
        {
            return Name;
        }

        #region ICloneable Members

        /// <returns>Copy of PresetDescription</returns>
        public object Clone()
        {
            // Copies the raw name field rather than Name, so an empty name is not replaced by the
            // Undefined text in the copy.
            return new PresetDescription(NumP, name);
        }

        #endregion
    }

    #endregion
}
