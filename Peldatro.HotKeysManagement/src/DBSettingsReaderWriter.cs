/*
 * Stores user shortcut records in a SHORTCUTS table through DBManager. GetUserShortcuts opens the
 * database and, if they are missing, creates the table, the id generator and the insert trigger.
 * It then keeps the loaded rows in a DataTable. SaveChangedCommands later diffs the given settings
 * against those cached rows inside one transaction, so GetUserShortcuts must run first: it sets
 * both the DBManager and the cached table that saving uses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Peldatro.HotKeysManagement.Exceptions;
using DBManager;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.HotKeysManagement
{
    public class DBSettingsReaderWriter : IDBReaderWriter
    {
        private readonly string dbPath;

        private DataTable table;

        private DBManager.DBManager dbMan;

        private const string tableStructure = "Id bigint not null, CommandType integer not null, CameraId integer, VirtualKey integer not null, Modifiers integer, primary key(Id)";

        private const string tableName = "SHORTCUTS";

        /// <summary>
        /// Column positions in the table structure above, used to index DataRow fields.
        /// </summary>
        private const int id = 0, 
                          commandType = 1, 
                          cameraId = 2, 
                          virtualKey = 3, 
                          modifierKeys = 4;

        public DBSettingsReaderWriter(string dbPath)
        {
            if (string.IsNullOrEmpty(dbPath))
                throw new ArgumentNullException("dbPath");

            this.dbPath = dbPath;
        }

        public List<IUserShortcutSettings> GetUserShortcuts()
        {
            // A new manager is created on each read; SaveChangedCommands reuses the one from the
            // latest read.
            dbMan = new DBManager.DBManager(dbPath);
            List<IUserShortcutSettings> list = null;
            try
            {
                dbMan.Connect(dbPath, "");

                bool exist = dbMan.ExistsTable(tableName);
                if (!exist)
                    CreateTable();

                table = ((DataSet)dbMan.QuerryExecuteSellect("select * from SHORTCUTS", null)).Tables[0];

                if (table != null && 
                    table.Rows != null &&
                    table.Rows.Count > 0)
                {
                    // The list stays null when the table has no rows, so callers get null rather
                    // than an empty list.
                    list = new List<IUserShortcutSettings>(table.Rows.Count);

                    foreach (DataRow row in table.Rows)
                    {
                        // A null modifier is read as -1, and a null camera id is read as null.
                        list.Add(new UserShortcutSetting((long)row[id], (int)row[commandType], (int)row[virtualKey],
                                                         row[modifierKeys] != DBNull.Value ? (int)row[modifierKeys] : -1,
                                                         row[cameraId] != DBNull.Value ? (int?)row[cameraId] : default(int?)));
                    }
                }

                return list;
            }
            catch (Exception ex)
            {
                // Read failures are shown in a message box. The method then returns the list built
                // so far, which is null if the failure came before the rows were read.
                ExceptionManager.Publish(new UserShortcutsReadingException(ex));
            }
            finally
            {
                dbMan.Disconnect();
            }
            return list;
        }

        private void CreateTable()
        {
            dbMan.QuerryExecuteVoid($"create table {tableName} ({tableStructure})");
            try
            {
                // Failures while creating or setting the generator are ignored, and the trigger is
                // still created.
                dbMan.QuerryExecuteVoid($"create generator gen_{tableName}");
                dbMan.QuerryExecuteVoid($"set generator gen_{tableName} to 0");
            }
            catch   { }
            // The trigger fills Id from the generator for any insert that leaves it null.
            dbMan.QuerryExecuteVoid($"create trigger t_{tableName} for {tableName} active before insert position 0 as begin if (new.id is null) then new.id = gen_id(gen_{tableName}, 1); end");
        }


        public void SaveChangedCommands(List<IUserShortcutSettings> changedCommands)
        {
            IUserShortcutSettings setting = null;
            try
            {
                dbMan.Connect(dbPath, "");
                dbMan.TransactBegin();
                foreach (DataRow row in table.Rows)
                {
                    // Each cached row is matched to a setting by database id. SingleOrDefault
                    // throws if two settings share an id, which rolls the whole save back.
                    setting = changedCommands.SingleOrDefault(c => c.DbId == (long)row[id]);
                    if (setting != null)
                    {
                        // A null stored modifier is compared as -1, so a null-to-value change also
                        // updates the row.
                        if ((int)row[virtualKey] != setting.VirtualKey ||
                            (row[modifierKeys] != DBNull.Value ? (int)row[modifierKeys] : -1) != setting.ModifierKey)
                        {
                            // On update a -1 modifier is written as -1, while inserts below store
                            // it as null; both read back as -1.
                            row[virtualKey] = setting.VirtualKey;
                            row[modifierKeys] = setting.ModifierKey;
                            dbMan.UpdateFromRow(tableName, row, $"ID={row[id]}", new List<string>() { table.Columns[id].ColumnName });
                        }
                        // Matched settings are removed from the caller's list, so only settings
                        // without a stored row remain afterwards.
                        changedCommands.Remove(setting);
                    }
                    else
                    {
                        // A stored row with no matching setting is deleted. Example: with cached
                        // ids 1 and 2, a setting for id 1 and one unsaved command, row 1 is
                        // updated if it differs, row 2 is deleted and the unsaved command is
                        // inserted.
                        dbMan.QuerryExecuteVoid($"delete from {tableName} where ID=?", new object[] { row[id] });
                        row.Delete();
                    }
                }
                foreach (var com in changedCommands)
                {
                    DataRow row = table.NewRow();
                    row[commandType] = com.CommandType;
                    row[virtualKey] = com.VirtualKey;
                    if (com.ModifierKey != -1)
                    {
                        row[modifierKeys] = com.ModifierKey;
                    }
                    if (com.CamId != null)
                    {
                        row[cameraId] = com.CamId;
                    }
                    table.Rows.Add(row);
                    // Inserts the row and takes the new id from the generator into the Id column,
                    // which is then copied to the command's DbId.
                    dbMan.InsertWithGenReturn(tableName, row, $"gen_{tableName}", table.Columns[id].ColumnName);

                    com.DbId = (long)row[id];
                }
                dbMan.TransactCommit();
                // AcceptChanges runs only after commit; on failure the transaction is rolled back and
                // the pending changes are rejected.
                table.AcceptChanges();
            }
            catch (Exception ex)
            {
                // Rollback and RejectChanges undo the database writes and the cached-table edits
                // made during this save; the error is shown in a message box.
                dbMan?.TransactRollBack();
                table?.RejectChanges();
                ExceptionManager.Publish(new SaveChangedCommandsException(ex));
            }
            finally
            {
                dbMan.Disconnect();
            }
        }
    }
}
