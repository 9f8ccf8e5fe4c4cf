/*
 * Stores the camera list in a single Camera table on either a Firebird or an MSSQL database,
 * chosen by the static databaseType, and turns database failures into the module's camera
 * exceptions. Each public database method, directly or through ReadCameraInfoList, takes the
 * shared dbManagerLockObject and opens a fresh DBManager through GetDBManager. GetDBManager also
 * creates the database and table, or checks the table's columns, and the caller disposes the
 * manager in finally. Writes run inside a transaction: WriteCameraInfoList and
 * WriteCameraInfo(DataRow, string) begin it, then call the protected WriteCameraInfo(DataRow,
 * DBManager), which updates a row whose CameraID already exists or inserts a new one. The
 * connection settings in the static fields must be set before any call.
 */
using System;
using System.Data;
using System.Collections.Generic;
using DBManager;
using Peldatro.NetworkDeviceInfo;

namespace Peldatro.CamManager
{
    public class CameraListSerialization
    {
        #region Constants

        /// <summary>
        /// Name of the only table this class reads and writes, also exposed through TableName.
        /// </summary>
        private static readonly string tableName = "Camera";
        /// <summary>
        /// Column definitions used three ways: to create the Firebird table (with CameraID turned
        /// into the primary key), to check the Firebird structure, and, with Blob swapped for
        /// Image, to check the MSSQL table. A column added here must also be handled in
        /// WriteCameraInfo, or it will never be written.
        /// </summary>
        private static readonly string fieldsList =
            "CameraID Integer, DeviceID VarChar(100), Name VarChar(100), MacAddress VarChar(30), IP VarChar(30), Port Integer, " +
            "Login VarChar(50), Pass VarChar(50), CamType VarChar(50), CamModel VarChar(50), Firmware Varchar(255), Displayed SmallInt, " +
            "Counter VarChar(10), PauseIfTourStoped Integer, GoToIfAlarmType VarChar(50), GoToIfAlarmNum Integer, " +
            "Channel Integer, CameraTypeParameters Blob, UserDisconnectedFlag SmallInt, " +
            "Resolution VarChar(20), FrameRate VarChar(10), VideoFormat VarChar(20), Transport VarChar(50), " +
            "URL varchar(255), Profile varchar(32), Http Integer, Misc varchar(255), RtspPort Integer, MultyScreenProfile VarChar(50), " +
            "FullScreenProfile VarChar(50), RegistrationIP VarChar(30)";
        #endregion

        #region Public properties

        public static string TableName { get { return tableName; } }

        // ФЛАГ ЧТО БАЗА ДАННЫХ ЭТО FIREBIRD
        public static DatabaseTypes databaseType = DatabaseTypes.Firebird;

        // АДРЕС НА КОТОРОМ РАБОТАЕТ ЛОКАЛЬНЫЙ СЕРВЕР БАЗЫ ДАННЫХ (для firebird localhost, для MSSQL ip address)
        public static string dbServer = "";
        // ИМЯ ПОЛЬОВАТЕЛЯ В СЕРВЕРЕ БАЗЫ ДАННЫХ
        public static string dbLogin = "";
        // ПАРОЛЬ ПОЛЬЗОВАТЕЛЯ В СЕРВЕРЕ БАЗЫ ДАННЫХ
        public static string dbPass = "";

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the first row whose MacAddress text equals the MAC formatted with '-'
        /// separators, or null when no row matches. Stored MacAddress values must use that same
        /// format to be found.
        /// </summary>
        public static DataRow ReadCameraInfo(string databaseName, byte[] macAddress)
        {
            DataTable dt = ReadCameraInfoList(databaseName, "where MacAddress='" + MACAddress.MacAddressToString(macAddress, "-") + "'");
            if (dt.Rows.Count > 0) return dt.Rows[0];
            return null;
        }

        /// <summary>
        /// Возвращает таблицу camera со списком камер.<br/>
        /// Генерирует исключение CamListFromDatabaseLoadException.
        /// </summary>
        /// <returns>Возвращает таблицу camera со списком камер.</returns>
        public static DataTable ReadCameraInfoList(string databaseName)
        {
            // An empty condition selects every camera in the table.
            return ReadCameraInfoList(databaseName, "");
        }

        /// <summary>
        /// Возвращает таблицу camera со списком камер.<br/>
        /// Генерирует исключение CamListFromDatabaseLoadException.
        /// </summary>
        /// <param name="databaseName">Имя бызы данных для работы.</param>
        /// <param name="ids">Список идентефикаторов камер.</param>
        /// <returns>таблицу camera со списком камер.</returns>
        public static DataTable ReadCameraInfoList(string databaseName, List<int> ids)
        {
            // Builds an IN list from the ids. For [3, 5] the loop gives ",3,5", Substring(1) drops
            // the leading comma, and the condition becomes "where CameraID in (3,5)". A null or
            // empty list leaves the condition empty, so every camera is returned.
            string where = string.Empty;

            if (ids != null)
            {
                foreach (int id in ids) where += "," + id.ToString();
                if (where != string.Empty) where = "where CameraID in (" + where.Substring(1) + ")";
            }

            return ReadCameraInfoList(databaseName, where);
        }

        /// <summary>
        /// Возвращает таблицу camera со списком камер.<br/>
        /// Генерирует исключение CamListFromDatabaseLoadException.
        /// </summary>
        /// <param name="databaseName">Имя бызы данных для работы.</param>
        /// <param name="where">условие выбора записей из базы данных.</param>
        /// <returns>таблицу camera со списком камер.</returns>
        public static DataTable ReadCameraInfoList(string databaseName, string where)
        {
            // Serializes this read with every other database call in the class. The DBManager is
            // created, used and disposed entirely inside the lock.
            lock (dbManagerLockObject)
            {
                DBManager.DBManager dbManager = null;

                try
                {
                    // СОЗДАЕМ И СОЕДИНЯЕМСЯ С БАЗОЙ ДАННЫХ ДЛЯ ЧТЕНИЯ
                    dbManager = GetDBManager(databaseName);

                    DataSet ds = null;
                    // The query text is the same for both engines; only the DBManager method
                    // differs. Any other databaseType leaves ds null, and the method returns null.
                    if (databaseType == DatabaseTypes.Firebird)
                        ds = (DataSet)dbManager.QuerryExecuteSellect("select * from " + tableName + " " + where, null);
                    else if (databaseType == DatabaseTypes.MSSQL)
                        ds = dbManager.MSSQL_QuerryExecuteSellect("select * from " + tableName + " " + where, null);

                    // Only the first table of the result is returned. The finally block still
                    // disposes the DBManager before the caller receives the table.
                    if (ds != null && ds.Tables.Count > 0) return ds.Tables[0];
                }
                catch (System.Threading.ThreadAbortException) // ПРИ ПРЕРЫВАНИИ ПОТОКА ПРОБРАСЫВАЕМ ЭКСКЕПШИН ДАЛЬШЕ
                {
                    // Placed before the general catch so that an abort is not wrapped in
                    // CamListFromDatabaseLoadException.
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure, including errors from opening or creating the database in
                    // GetDBManager, is reported as CamListFromDatabaseLoadException with the
                    // database name.
                    throw new CamListFromDatabaseLoadException(databaseName, ex);
                }
                finally
                {
                    // ЗАКРЫВАЕМ ПОДКЛЮЧЕНИЕ
                    if (dbManager != null) dbManager.Dispose();
                }
            }

            // Reached only when the query produced no table or databaseType is neither engine.
            return null;            
        }

        /// <summary>
        /// Записывает список камер в базу данных.<br/>
        /// Генерирует исключение CamInfoDataBaseUpdatingException.
        /// </summary>
        /// <param name="databaseName">Имя бызы данных для работы.</param>
        /// <param name="infos">Таблица со списком камер.</param>
        public static void WriteCameraInfoList(string databaseName, DataTable infos)
        {
            // Writes every non-deleted row of infos in one transaction. Either all rows are
            // committed, or on failure the transaction is rolled back and the error is rethrown
            // wrapped.
            DBManager.DBManager dbManager = null;
            // Holds the IP of the row being written so the exception can name the camera that
            // failed. It stays empty if the failure happens before the first row.
            string ip = "";

            lock (dbManagerLockObject)
            {
                // Locking the DataTable as well keeps other code that locks the same table from
                // changing rows while they are enumerated. Here the database lock is taken before
                // the table lock.
                lock (infos)
                {
                    try
                    {
                        // СОЗДАЕМ И СОЕДИНЯЕМСЯ С БАЗОЙ ДАННЫХ ДЛЯ ЧТЕНИЯ
                        dbManager = GetDBManager(databaseName);

                        // Firebird and MSSQL transactions use separate DBManager methods, so
                        // begin, commit and rollback must come from the same family.
                        if (databaseType == DatabaseTypes.Firebird)
                            dbManager.TransactBegin();
                        else if (databaseType == DatabaseTypes.MSSQL)
                            dbManager.MSSQL_TransactBegin();

                        foreach (DataRow info in infos.Rows)
                        {
                            // Rows marked Deleted are skipped because ADO.NET throws when reading
                            // values from a deleted row. Removing records is left to
                            // DeleteCameraInfo.
                            if (info.RowState != DataRowState.Deleted)
                            {
                                // The "ip" lookup finds the IP column because DataTable matches
                                // column names case-insensitively when no exact-case column
                                // exists. A DBNull IP makes the cast throw, which rolls back the
                                // whole list.
                                ip = (string)info["ip"];
                                WriteCameraInfo(info, dbManager);
                            }
                        }

                        // Commit is reached only after every row has been written without an
                        // exception.
                        if (databaseType == DatabaseTypes.Firebird)
                            dbManager.TransactCommit();
                        else if (databaseType == DatabaseTypes.MSSQL)
                            dbManager.MSSQL_TransactCommit();
                    }
                    catch (System.Threading.ThreadAbortException) // ПРИ ПРЕРЫВАНИИ ПОТОКА ПРОБРАСЫВАЕМ ЭКСКЕПШИН ДАЛЬШЕ
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // ОТКАТЫВАЕМ ИЗМЕНЕНИЯ В СЛУЧАЕ ВОЗНКНОВЕНИЯ ИСКЛЮЧЕНИЯ
                        if (dbManager != null)
                        {
                            // The rollback runs before the exception is wrapped, so the open
                            // transaction is undone before finally disposes the connection.
                            if (databaseType == DatabaseTypes.Firebird)
                                dbManager.TransactRollBack();
                            else if (databaseType == DatabaseTypes.MSSQL)
                                dbManager.MSSQL_TransactRollBack();
                        }

                        // The message carries the database name and the IP of the last row
                        // attempted.
                        throw new CamInfoDataBaseUpdatingException(databaseName, ip, ex);
                    }
                    finally
                    {
                        // ЗАКРЫВАЕМ ПОДКЛЮЧЕНИЕ
                        if (dbManager != null) dbManager.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Записывает информацию о камере в базу данных.<br/>
        /// Генерирует исключение CamInfoDataBaseUpdatingException.
        /// </summary>
        /// <param name="info">Запись в таблице о камере.</param>
        protected static void WriteCameraInfo(DataRow info, DBManager.DBManager dbManager)
        {
            // Writes one row using a connection and transaction the caller has already opened,
            // without taking the lock itself, so callers must hold dbManagerLockObject. Only
            // columns present in the row's table are written, which lets callers pass partial
            // tables.
            if (info.RowState != DataRowState.Deleted)
            {
                // Each flag records whether the row's table has that column. Together the flags
                // decide both the parameter count and the column list used in the query.
                bool exists_deviceID = info.Table.Columns.Contains("DeviceID");
                bool exists_name = info.Table.Columns.Contains("Name");
                bool exists_macAddress = info.Table.Columns.Contains("MacAddress");
                bool exists_iP = info.Table.Columns.Contains("IP");
                bool exists_port = info.Table.Columns.Contains("Port");
                bool exists_login = info.Table.Columns.Contains("Login");
                bool exists_pass = info.Table.Columns.Contains("Pass");
                bool exists_channel = info.Table.Columns.Contains("Channel");
                bool exists_camType = info.Table.Columns.Contains("CamType");
                bool exists_displayed = info.Table.Columns.Contains("Displayed");
                bool exists_counter = info.Table.Columns.Contains("Counter");
                bool exists_pauseIfTourStoped = info.Table.Columns.Contains("PauseIfTourStoped");
                bool exists_goToIfAlarmType = info.Table.Columns.Contains("GoToIfAlarmType");
                bool exists_goToIfAlarmNum = info.Table.Columns.Contains("GoToIfAlarmNum");
                bool exists_cameraTypeParameters = info.Table.Columns.Contains("CameraTypeParameters");
                bool exists_userDisconnectedFlag = info.Table.Columns.Contains("UserDisconnectedFlag");
                bool exists_camModel = info.Table.Columns.Contains("CamModel");
                bool exists_firmware = info.Table.Columns.Contains("Firmware");
                bool exists_resolution = info.Table.Columns.Contains("Resolution");
                bool exists_frameRate = info.Table.Columns.Contains("FrameRate");
                bool exists_videoFormat = info.Table.Columns.Contains("VideoFormat");
                bool exists_transport = info.Table.Columns.Contains("Transport");
                bool exists_profile = info.Table.Columns.Contains("Profile");
                bool exists_Misc = info.Table.Columns.Contains("Misc");
                bool exists_rtspPort = info.Table.Columns.Contains("RtspPort");
                bool exists_httpPort = info.Table.Columns.Contains("Http");
                bool exists_url = info.Table.Columns.Contains("URL");
                bool exists_multyScreenProfile = info.Table.Columns.Contains("MultyScreenProfile");
                bool exists_fullScreenProfile = info.Table.Columns.Contains("FullScreenProfile");
                bool exists_registrationIP = info.Table.Columns.Contains("RegistrationIP");

                // Counts the present columns so tableFields has exactly one slot per placeholder.
                // The blocks below advance j once per present column, so j ends equal to this
                // count.
                int numberOfQueryParams = (exists_deviceID ? 1 : 0) + (exists_name ? 1 : 0) + (exists_macAddress ? 1 : 0) +
                    (exists_iP ? 1 : 0) + (exists_port ? 1 : 0) + (exists_login ? 1 : 0) + (exists_pass ? 1 : 0) +
                    (exists_channel ? 1 : 0) + (exists_camType ? 1 : 0) + (exists_displayed ? 1 : 0) +
                    (exists_counter ? 1 : 0) + (exists_pauseIfTourStoped ? 1 : 0) + (exists_goToIfAlarmType ? 1 : 0) +
                    (exists_goToIfAlarmNum ? 1 : 0) + (exists_cameraTypeParameters ? 1 : 0) +
                    (exists_userDisconnectedFlag ? 1 : 0) + (exists_camModel ? 1 : 0) + (exists_firmware ? 1 : 0) +
                    (exists_resolution ? 1 : 0) + (exists_frameRate ? 1 : 0) + (exists_videoFormat ? 1 : 0) +
                    (exists_transport ? 1 : 0) + (exists_profile ? 1 : 0) + (exists_Misc ? 1 : 0) + (exists_rtspPort ? 1 : 0) +
                    (exists_httpPort ? 1 : 0) + (exists_url ? 1 : 0) + (exists_multyScreenProfile ? 1 : 0) +
                    (exists_fullScreenProfile ? 1 : 0) + (exists_registrationIP ? 1 : 0);
                object[] tableFields = new object[numberOfQueryParams];

                // ЗАГОТОВКА ДЛЯ ЗАПРОСА
                string queryExecuteText = "";

                #region Создаем поля для запроса

                // Each value and its "Column=?" fragment are appended together, so the n-th value
                // binds to the n-th placeholder; reordering one without the other writes values
                // into the wrong columns. For a table with only Name and IP, the text becomes
                // ",Name=?,IP=?" and tableFields holds those two values.
                int j = 0;

                if (exists_deviceID)
                {
                    tableFields[j++] = info["DeviceID"];
                    queryExecuteText += ",DeviceID=?";
                }
                if (exists_name)
                {
                    tableFields[j++] = info["Name"];
                    queryExecuteText += ",Name=?";
                }
                if (exists_macAddress)
                {
                    tableFields[j++] = info["MacAddress"];
                    queryExecuteText += ",MacAddress=?";
                }
                if (exists_iP)
                {
                    tableFields[j++] = info["IP"];
                    queryExecuteText += ",IP=?";
                }
                if (exists_port)
                {
                    tableFields[j++] = info["Port"];
                    queryExecuteText += ",Port=?";
                }
                if (exists_login)
                {
                    tableFields[j++] = info["Login"];
                    queryExecuteText += ",Login=?";
                }
                if (exists_pass)
                {
                    tableFields[j++] = info["Pass"];
                    queryExecuteText += ",Pass=?";
                }
                if (exists_channel)
                {
                    tableFields[j++] = info["Channel"];
                    queryExecuteText += ",Channel=?";
                }
                if (exists_camType)
                {
                    tableFields[j++] = info["CamType"];
                    queryExecuteText += ",CamType=?";
                }
                if (exists_displayed)
                {
                    tableFields[j++] = info["Displayed"];
                    queryExecuteText += ",Displayed=?";
                }
                if (exists_counter)
                {
                    tableFields[j++] = info["Counter"];
                    queryExecuteText += ",Counter=?";
                }
                if (exists_pauseIfTourStoped)
                {
                    tableFields[j++] = info["PauseIfTourStoped"];
                    queryExecuteText += ",PauseIfTourStoped=?";
                }
                if (exists_goToIfAlarmType)
                {
                    tableFields[j++] = info["GoToIfAlarmType"];
                    queryExecuteText += ",GoToIfAlarmType=?";
                }
                if (exists_goToIfAlarmNum)
                {
                    tableFields[j++] = info["GoToIfAlarmNum"];
                    queryExecuteText += ",GoToIfAlarmNum=?";
                }
                if (exists_cameraTypeParameters)
                {
                    tableFields[j++] = info["CameraTypeParameters"];
                    queryExecuteText += ",CameraTypeParameters=?";
                }
                if (exists_userDisconnectedFlag)
                {
                    tableFields[j++] = info["UserDisconnectedFlag"];
                    queryExecuteText += ",UserDisconnectedFlag=?";
                }
                if (exists_camModel)
                {
                    tableFields[j++] = info["CamModel"];
                    queryExecuteText += ",CamModel=?";
                }
                if (exists_firmware)
                {
                    tableFields[j++] = info["Firmware"];
                    queryExecuteText += ",Firmware=?";
                }
                if (exists_resolution)
                {
                    tableFields[j++] = info["Resolution"];
                    queryExecuteText += ",Resolution=?";
                }
                if (exists_frameRate)
                {
                    tableFields[j++] = info["FrameRate"];
                    queryExecuteText += ",FrameRate=?";
                }
                if (exists_videoFormat)
                {
                    tableFields[j++] = info["VideoFormat"];
                    queryExecuteText += ",VideoFormat=?";
                }
                if (exists_transport)
                {
                    tableFields[j++] = info["Transport"];
                    queryExecuteText += ",Transport=?";
                }
                if (exists_profile)
                {
                    tableFields[j++] = info["Profile"];
                    queryExecuteText += ",Profile=?";
                }
                if (exists_Misc)
                {
                    tableFields[j++] = info["Misc"];
                    queryExecuteText += ",Misc=?";
                }
                if (exists_rtspPort)
                {
                    tableFields[j++] = info["RtspPort"];
                    queryExecuteText += ",RtspPort=?";
                }
                if (exists_httpPort)
                {
                    tableFields[j++] = info["Http"];
                    queryExecuteText += ",Http=?";
                }
                if (exists_url)
                {
                    tableFields[j++] = info["URL"];
                    queryExecuteText += ",URL=?";
                }
                if (exists_multyScreenProfile)
                {
                    tableFields[j++] = info["MultyScreenProfile"];
                    queryExecuteText += ",MultyScreenProfile=?";
                }
                if (exists_fullScreenProfile)
                {
                    tableFields[j++] = info["FullScreenProfile"];
                    queryExecuteText += ",FullScreenProfile=?";
                }
                if (exists_registrationIP)
                {
                    tableFields[j++] = info["RegistrationIP"];
                    queryExecuteText += ",RegistrationIP=?";
                }

                #endregion

                // ХАРДКОД: ЭТО СДЕЛАНО СПЕЦИАЛЬНО, ПОТОМУ ЧТО ИСПОЛЬЗОВАТЬ ЛИШНЕЕ ПОДКЛЮЧЕНИЕ КОСТЫЛЬНО
                if (info.Table.Columns.Contains("CameraID") && info["CameraID"].GetType() != typeof(DBNull))
                {
                    // Runs only when the row has a non-null CameraID. A SELECT on that id decides
                    // between updating the existing record and inserting a new one that keeps this
                    // id.
                    DataSet dt = null;
                    if (databaseType == DatabaseTypes.Firebird)
                        dt = (DataSet)dbManager.QuerryExecuteSellect("select * from " + tableName + " where CameraID=?", new object[] { (int)info["CameraID"] });
                    else if (databaseType == DatabaseTypes.MSSQL)
                        dt = dbManager.MSSQL_QuerryExecuteSellect("select * from " + tableName + " where CameraID=?", new object[] { (int)info["CameraID"] });

                    // Any returned row means the record exists, so it is updated. Substring(1)
                    // strips the leading comma, and CameraID is written into the WHERE text rather
                    // than bound, so it is not part of tableFields. This path needs at least one
                    // of the listed columns, because Substring(1) on empty text throws.
                    if (dt != null && dt.Tables.Count > 0 && dt.Tables[0].Rows.Count > 0)
                    {
                        // ОБНОВЛЯЕМ ЗАПИСЬ В БАЗЕ ДАННЫХ
                        if (databaseType == DatabaseTypes.Firebird)
                            dbManager.QuerryExecuteVoid("update " + tableName + " set " + queryExecuteText.Substring(1) +
                                " where CameraID=" + info["CameraID"].ToString(), tableFields);
                        else if (databaseType == DatabaseTypes.MSSQL)
                            dbManager.MSSQL_QuerryExecuteVoid("update " + tableName + " set " + queryExecuteText.Substring(1) +
                                " where CameraID=" + info["CameraID"].ToString(), tableFields);
                    }
                    else
                    {
                        // ДОБАВЛЯЕМ ЗАПИСЬ В БАЗУ ДАННЫХ
                        if (databaseType == DatabaseTypes.Firebird)
                        {
                            // Firebird inserts go through InsertWithGenReturn, given the
                            // GEN_CAMERA generator created in CheckCameraListTable and the
                            // CameraID column name.
                            info = dbManager.InsertWithGenReturn(tableName, info, "GEN_CAMERA", "CameraID");
                        }
                        else if (databaseType == DatabaseTypes.MSSQL)
                        {
                            // Builds one '?' per bound value and appends the caller's CameraID as
                            // a literal. With Name and IP present and CameraID 7, the column text
                            // ",Name=?,IP=?,CameraID" becomes "Name,IP,CameraID" after "=?" and
                            // the first comma are removed, and the values text becomes "?,?,7".
                            string questionMarks = "";
                            for (int i = 0; i < numberOfQueryParams; i++) questionMarks += ",?";

                            queryExecuteText += ",CameraID";
                            questionMarks += "," + ((int)info["CameraID"]).ToString();
                            dbManager.MSSQL_QuerryExecuteVoid("insert into " + tableName + " ( " +
                                queryExecuteText.Replace("=?", "").Substring(1) + ") values (" + questionMarks.Substring(1) + ")",
                                tableFields);
                        }
                    }
                }
                else
                {
                    // ВСЕГДА ДОБАВЛЯЕМ, ТАК КАК НЕИЗВЕСТЕН CameraID
                    if (databaseType == DatabaseTypes.Firebird)
                    {
                        // Without a known CameraID, Firebird again relies on the generator to
                        // assign the key.
                        info = dbManager.InsertWithGenReturn(tableName, info, "GEN_CAMERA", "CameraID");
                    }
                    else if (databaseType == DatabaseTypes.MSSQL)
                    {
                        // On MSSQL the new id is the current maximum CameraID plus one: an empty
                        // table or a NULL maximum gives 1, and a maximum of 41 gives 42. The id is
                        // written back into the row when it has a CameraID column, so the caller's
                        // DataRow holds the assigned value.
                        string questionMarks = "";
                        for (int i = 0; i < numberOfQueryParams; i++) questionMarks += ",?";

                        DataSet maxIdSet = dbManager.MSSQL_QuerryExecuteSellect("select max(CameraID) from " + tableName, null);
                        int newCameraID = 1;
                        if (maxIdSet != null && maxIdSet.Tables.Count > 0 && maxIdSet.Tables[0].Rows.Count > 0 &&
                            maxIdSet.Tables[0].Rows[0][0] != DBNull.Value)
                            newCameraID = Convert.ToInt32(maxIdSet.Tables[0].Rows[0][0]) + 1;
                        if (info.Table.Columns.Contains("CameraID")) info["CameraID"] = newCameraID;

                        queryExecuteText += ",CameraID";
                        questionMarks += "," + newCameraID.ToString();
                        // Same column and values construction as the known-id insert above, with
                        // the computed id as the literal.
                        dbManager.MSSQL_QuerryExecuteVoid("insert into " + tableName + " ( " +
                            queryExecuteText.Replace("=?", "").Substring(1) + ") values (" + questionMarks.Substring(1) + ")",
                            tableFields);
                    }
                }
            }

        }

        /// <summary>
        /// Записывает информацию о камере в базу данных.<br/>
        /// Генерирует исключение CamInfoDataBaseUpdatingException.
        /// </summary>
        /// <param name="info">Запись в таблице о камере.</param>
        /// <param name="databaseName">Имя бызы данных для работы.</param>
        public static void WriteCameraInfo(DataRow info, string databaseName)
        {
            // Saves one row in its own transaction under the shared lock, opening the database
            // through GetDBManager. The IP is read first so that a failure at any later step can
            // be reported with it.
            lock (dbManagerLockObject)
            {
                DBManager.DBManager dbManager = null;
                string ip = "";

                try
                {
                    // "ip" matches the IP column case-insensitively. If this cast fails, ip is
                    // still empty and the exception reports no address.
                    ip = (string)info["ip"];

                    // СОЗДАЕМ И СОЕДИНЯЕМСЯ С БАЗОЙ ДАННЫХ ДЛЯ ЧТЕНИЯ
                    dbManager = GetDBManager(databaseName);

                    if (databaseType == DatabaseTypes.Firebird)
                        dbManager.TransactBegin();
                    else if (databaseType == DatabaseTypes.MSSQL)
                        dbManager.MSSQL_TransactBegin();

                    WriteCameraInfo(info, dbManager);

                    if (databaseType == DatabaseTypes.Firebird)
                        dbManager.TransactCommit();
                    else if (databaseType == DatabaseTypes.MSSQL)
                        dbManager.MSSQL_TransactCommit();
                }
                catch (System.Threading.ThreadAbortException) // ПРИ ПРЕРЫВАНИИ ПОТОКА ПРОБРАСЫВАЕМ ЭКСКЕПШИН ДАЛЬШЕ
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Wraps any failure, from opening the database through committing, with the
                    // database name and the IP.
                    throw new CamInfoDataBaseUpdatingException(databaseName, ip, ex);
                }
                finally
                {
                    // ЗАКРЫВАЕМ ПОДКЛЮЧЕНИЕ
                    if (dbManager != null) dbManager.Dispose();
                }
            }
        }

        /// <summary>
        /// Удалет информацию о камерах из базы данных.<br/>
        /// Генерирует исключение CamInfoDataBaseUpdatingException.
        /// </summary>
        /// <param name="databaseName">Имя бызы данных для работы.</param>
        /// <param name="ids">Список идентификаторов камер.</param>
        public static void DeleteCameraInfo(string databaseName, List<int> ids)
        {
            // No ids, nothing to delete: the query without its where clause would delete every camera.
            if (ids == null || ids.Count == 0) return;

            // The whole delete is one statement in one transaction, run under the shared lock like
            // every other database call here.
            lock (dbManagerLockObject)
            {
                DBManager.DBManager dbManager = null;

                try
                {
                    // СОЗДАЕМ И СОЕДИНЯЕМСЯ С БАЗОЙ ДАННЫХ ДЛЯ ЧТЕНИЯ
                    dbManager = GetDBManager(databaseName);

                    if (databaseType == DatabaseTypes.Firebird)
                        dbManager.TransactBegin();
                    else if (databaseType == DatabaseTypes.MSSQL)
                        dbManager.MSSQL_TransactBegin();

                    // СОЗДАЕМ УСЛОВИЕ ДЛЯ ЗАПРОСА
                    string where = string.Empty;

                    if (ids != null)
                    {
                        foreach (int id in ids) where += "," + id.ToString();
                    }
                    // For ids [3, 5] the condition becomes " where CameraID in (3,5)". The leading
                    // space is needed because the condition is appended directly after the table
                    // name.
                    if (where != string.Empty) where = " where CameraID in (" + where.Substring(1) + ")";

                    // ДЕЛАЕМ ЗАПРОС В БАЗУ
                    if (databaseType == DatabaseTypes.Firebird)
                        dbManager.QuerryExecuteVoid("delete from " + tableName + where);
                    else if (databaseType == DatabaseTypes.MSSQL)
                        dbManager.MSSQL_QuerryExecuteVoid("delete from " + tableName + where);

                    if (databaseType == DatabaseTypes.Firebird)
                        dbManager.TransactCommit();
                    else if (databaseType == DatabaseTypes.MSSQL)
                        dbManager.MSSQL_TransactCommit();
                }
                catch (System.Threading.ThreadAbortException) // ПРИ ПРЕРЫВАНИИ ПОТОКА ПРОБРАСЫВАЕМ ЭКСКЕПШИН ДАЛЬШЕ
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Failures are reported as CamInfoDataBaseDeletingException with the database
                    // name.
                    throw new CamInfoDataBaseDeletingException(databaseName, ex);
                }
                finally
                {
                    // ЗАКРЫВАЕМ ПОДКЛЮЧЕНИЕ
                    if (dbManager != null) dbManager.Dispose();
                }
            }
        }

        #endregion

        #region Protected static methods

        /// <summary>
        /// Создает базу данных. Если она не существует, создает в ней таблицу camera со
        /// структурой описанной в fieldsList, а так же структуру урвня администратора, если
        /// применимо для данного источника видеопотока.<br/>
        /// Генерирует исключение.
        /// </summary>
        /// <param name="databaseName">Имя бызы данных для работы.</param>
        /// <returns>Возвращает подключение к базе данных.</returns>
        private static DBManager.DBManager GetDBManager(string databaseName)
        {
            // Returns an open DBManager that the caller owns and must dispose. Before returning,
            // it makes sure the database and the Camera table exist with the expected columns. On
            // failure, any partly built manager is disposed before the exception propagates.
            DBManager.DBManager dbManager = null;

            try
            {
                // The Firebird branch does not use dbServer, dbLogin or dbPass. Any databaseType
                // other than Firebird takes the MSSQL branch below.
                if (databaseType == DatabaseTypes.Firebird)
                {
                    // ЕСЛИ БД НЕ СУЩЕСТВУЕТ, СОЗДАЕМ ЕЕ
                    DBManager.DBManager.CreateDB(databaseName, "", "");

                    // ПОДКЛЮЧАЕМСЯ К БАЗЕ
                    dbManager = new DBManager.DBManager();
                    dbManager.Connect(databaseName);

                    // ПРОВЕРЯЕМ И СОЗДАЕМ ЕСЛИ НАДО ТАБЛИЦУ С ЗАПИСЯМИ РАЗЛИЧНЫХ СТРУКТУР
                    CheckCameraListTable(dbManager);
                }
                else
                {
                    // Check for mandatory params
                    string mandParamsWhichNotSpecified = "";
                    // Collects the names of every missing MSSQL setting, including an empty
                    // databaseName, so one exception lists them all. For example, an empty server
                    // and password give the SQLServer and SQLPassword texts, each followed by ",
                    // ", and Remove cuts the final ", ".
                    if (dbServer == "") mandParamsWhichNotSpecified += Messages.SQLServer + ", ";
                    if (databaseName == "") mandParamsWhichNotSpecified += Messages.SQLDbName + ", ";
                    if (dbLogin == "") mandParamsWhichNotSpecified += Messages.SQLLogin + ", ";
                    if (dbPass == "") mandParamsWhichNotSpecified += Messages.SQLPassword + ", ";
                    if (mandParamsWhichNotSpecified != "") throw new DBManager.MSSQLInvalidConnectionParameters(
                        mandParamsWhichNotSpecified.Remove(mandParamsWhichNotSpecified.Length - 2));

                    // The manager is built from the server settings only; the database is selected
                    // later, after it has been created if needed.
                    dbManager = new DBManager.DBManager(dbServer, dbLogin, dbPass);
                    if (dbManager == null) throw new DBManager.MSSQLDbManagerCreateException();
                    dbManager.MSSQL_Connect();

                    // The name is wrapped in brackets with each ']' doubled, following T-SQL
                    // identifier quoting, so a name like a]b becomes [a]]b].
                    if (!dbManager.MSSQL_ExistsDatabase(databaseName))
                        dbManager.MSSQL_QuerryExecuteVoid("create database [" + databaseName.Replace("]", "]]") + "]",
                            null, (List<object>)null, -1, false);

                    // Setting SQLDataBase and reconnecting switches the connection to the target
                    // database before the table is checked.
                    dbManager.SQLDataBase = databaseName;
                    dbManager.MSSQL_Reconnect();
                    // MSSQL gets the same column list with Blob changed to Image, SQL Server's
                    // binary column type.
                    dbManager.MSSQL_CheckTableStructure(tableName, fieldsList.Replace(" Blob,", " Image,"));
                }
            }
            catch (System.Threading.ThreadAbortException) // ПРИ ПРЕРЫВАНИИ ПОТОКА ПРОБРАСЫВАЕМ ЭКСКЕПШИН ДАЛЬШЕ
            {
                throw;
            }
            catch (Exception ex)
            {
                // Disposes the partly initialised manager so a failed setup leaves no connection
                // open. The exception then reaches the calling method, which wraps it in its own
                // exception type.
                if (dbManager != null) dbManager.Dispose();
                throw ex;
            }

            return dbManager;
        }

        /// <summary>
        /// Проверяет таблицу списка камер, и создает если надо. Это случай первого запуска программы.<br/>
        /// Генерирует исключение.
        /// </summary>
        /// <param name="dbManager">подключение к базе данных.</param>
        private static void CheckCameraListTable(DBManager.DBManager dbManager)
        {
            // Firebird-only table setup; a null manager makes this a no-op.
            if (dbManager != null)
            {
                // ЕСЛИ НЕ СУЩЕСТВУЕТ, СОЗДАЕМ ТАБЛИЦУ
                if (!dbManager.ExistsTable(tableName))
                {
                    // On first run, the GEN_CAMERA generator is created and set to 0 in its own
                    // transaction, committed only when both statements return 0. It must exist
                    // before inserts, which draw CameraID values from it.
                    dbManager.TransactBegin();
                    if (dbManager.QuerryExecuteVoid("CREATE GENERATOR GEN_CAMERA") == 0 &&
                        dbManager.QuerryExecuteVoid("SET GENERATOR GEN_CAMERA TO 0") == 0)
                        dbManager.TransactCommit();

                    // The table is then created in a second transaction, with the CameraID
                    // definition from fieldsList replaced by a NOT NULL primary key.
                    dbManager.TransactBegin();
                    if (dbManager.QuerryExecuteVoid("create table " + tableName +
                                                    " (" + fieldsList.Replace("CameraID Integer",
                                                                              "CameraID INTEGER NOT NULL PRIMARY KEY") + ")") == 0)
                        dbManager.TransactCommit();
                }
                else
                {
                    // An existing table is checked against fieldsList, the same list used to
                    // create it.
                    dbManager.CheckTableStructure(tableName, fieldsList);
                }
            }
        }

        #endregion
        #region Generators

        /// <summary>
        /// Opens the database, creating it and the table when needed, and returns the next value of
        /// the GEN_CAMERA generator, so an id can be obtained before a row is written. Errors other
        /// than thread aborts are wrapped in GetCameraIDException with the database path.
        /// </summary>
        public static int GetCameraID(string dbPath)
        {
            lock (dbManagerLockObject)
            {
                DBManager.DBManager dbManager = null;
                int id = 0;

                try
                {
                    dbManager = GetDBManager(dbPath);
                    id = dbManager.GenerateID("GEN_CAMERA");
                }
                catch (System.Threading.ThreadAbortException) // ПРИ ПРЕРЫВАНИИ ПОТОКА ПРОБРАСЫВАЕМ ЭКСКЕПШИН ДАЛЬШЕ
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new GetCameraIDException(dbPath, ex);
                }
                finally
                {
                    if (dbManager != null) dbManager.Dispose();
                }

                return id;
            }
        }

        #endregion

        /// <summary>
        /// Shared lock for all database access in this class. Because it is static and protected,
        /// derived classes can join the same serialization, and WriteCameraInfo(DataRow, DBManager)
        /// expects its caller to already hold it.
        /// </summary>
        protected static object dbManagerLockObject = new object();
    }
}
