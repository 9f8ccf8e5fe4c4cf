/*
 * Wraps database access for embedded Firebird files and for SQL Server or MySQL (through ODBC or
 * the native MySQL provider) in one class. The class holds one shared connection per family, a
 * current transaction and a stack of outer ones. Server-side methods carry the MSSQL_ prefix and
 * switch on dbType; a few of them hand Firebird work to the unprefixed Firebird methods. Before
 * each query the shared server connection is reconnected when it is missing, closed, broken or
 * idle too long, and any current transaction is attached to the command. The *WithConnect and
 * MySql*Transaction methods use their own connections instead, while the schema helpers compare a
 * textual table description with the catalog and issue create, alter and drop statements.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.Collections;
using System.IO;
using System.Text;
using FirebirdSql.Data.FirebirdClient;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Threading.Tasks;
using System.Reflection;
using System.Data.Odbc;
using System.Data.Common;
using MySql.Data.MySqlClient;
using System.Management;
using System.Diagnostics;
using System.Linq;

using LogMessages = DBManager.Res.LogMessages;
using System.Threading;
using Peldatro;
using DBManager.Interfaces;

namespace DBManager
{
    /// <summary>
    /// One instance can hold a Firebird connection (fCon) and a server connection (fConMSSQL) side
    /// by side, each with its own current transaction and stack of outer transactions. Disposal
    /// goes through the Dispose(bool) override at the end of the class, which disconnects both.
    /// </summary>
    public class DBManager : CheckDisposable, IMsSqlDbManager
    {
        /// <summary>
        /// Shared by every instance and named after this type; used for the reconnect debug line,
        /// the retry error on a second fill attempt, and the info lines written after schema and
        /// index changes.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Connection String для Firebird
        private FbConnectionStringBuilder csb;

        // Connection String для MSSQL
        private DbConnectionStringBuilder csbMSSQL;

        // транзакция
        private FbTransaction _curTransact;

        /// <summary>
        /// Transaction that every command on the shared server connection is attached to while it
        /// is set. Outer transactions wait on _transactMSSQL, and MSSQL_TransactCommit or
        /// MSSQL_TransactRollBack pop them once this one is cleared.
        /// </summary>
        private DbTransaction _curTransactMSSQL;

        /// <summary>
        /// Substituted by the ExConnectionString setter when an MSSQL instance gets an empty extra
        /// string. Integrated security is off, so the user and password properties set later by the
        /// builder are the ones that authenticate.
        /// </summary>
        const string MSSQL_defaultConnectionString = "Persist Security Info=False;Integrated Security=false;";

        /// <summary>
        /// Placeholders in order: {0} user, {1} password, {2} host, {3} result file, {4} database.
        /// MSSQL_PerformBackup_MySQL fills each one with a value already quoted by
        /// QuoteProcessArgument, so the template itself adds no quotes.
        /// </summary>
        const string mySqlDumpArgsTemplate = "--user={0} --password={1} --host={2} --max_allowed_packet=10G --default-character-set=utf8 --single-transaction=TRUE --routines --result-file={3} --database {4}";
        #region Constructors
        /// <summary>
        /// Leaves dbType at its default and builds no connection string. Connect(string) switches
        /// the type to Firebird when it is still Unknown and builds the Firebird builder there.
        /// </summary>
        public DBManager() { }

        /// <summary>
        /// Sets only the type. csbMSSQL stays null until MSSQL_Connect(string) or
        /// MSSQL_RefreshConnectionStringBuilder builds it, so the *WithConnect methods throw
        /// MissingDatabaseNameException before that.
        /// </summary>
        public DBManager(DatabaseTypes dbType)
        {
            this.dbType = dbType;
        }
        /// <summary>
        /// Firebird file constructor: the file and its directory are created when missing and the
        /// builder is prepared, but nothing is opened until Connect() is called.
        /// </summary>
        public DBManager(string dbName)
        {
            dbType = DatabaseTypes.Firebird;
            // CreateDB is static and builds its own connection string, so the database file exists
            // before csb is made and before any Connect.
            CreateDB(dbName);
            csb = CreateConnectionStringBuilder(dbName);

        }
        /// <summary>
        /// Server, user and password with no database name; the instance is MSSQL and the catalog
        /// is left to whatever the default connection string and the server choose.
        /// </summary>
        public DBManager(string SQLServer, string SQLUser, string SQLPass)
            : this(SQLServer, "", SQLUser, SQLPass) { }

        /// <summary>
        /// Same as above for any server type, with an empty extra connection string, which becomes
        /// the default only for MSSQL.
        /// </summary>
        public DBManager(string SQLServer, string SQLUser, string SQLPass, DatabaseTypes dbType)
            : this(SQLServer, "", SQLUser, SQLPass, dbType, "") { }
        /// <summary>
        /// Passes the caller's extra string through; for MySQL it is a comma-separated key=value
        /// list, for MSSQL a full connection string used as the base.
        /// </summary>
        public DBManager(string SQLServer, string SQLUser, string SQLPass, DatabaseTypes dbType, string connectionString)
            : this(SQLServer, "", SQLUser, SQLPass, dbType, connectionString) { }
        /// <summary>
        /// MSSQL with an explicit catalog, the most common server form.
        /// </summary>
        public DBManager(string SQLServer, string SQLDataBase, string SQLUser, string SQLPass)
            : this(SQLServer, SQLDataBase, SQLUser, SQLPass, DatabaseTypes.MSSQL, "") { }
        /// <summary>
        /// All server constructors end here; nothing is opened, only the builder in csbMSSQL is
        /// prepared, and Firebird or Unknown types get a null builder.
        /// </summary>
        public DBManager(string SQLServer, string SQLDataBase, string SQLUser, string SQLPass, DatabaseTypes dbType, string connectionString = "")
        {
            this.SQLServer = SQLServer;
            this.SQLDataBase = SQLDataBase;
            this.SQLUser = SQLUser;
            this.SQLPass = SQLPass;

            this.dbType = dbType;
            // Assigned after dbType because the setter reads dbType to decide whether an empty
            // value becomes MSSQL_defaultConnectionString; the builder call below reads all five
            // values, so it must come last.
            this.ExConnectionString = connectionString;

            // Параметры подключения
            csbMSSQL = MSSQL_CreateConnectionStringBuilder();
        }
        #endregion

        #region public props
        /// <summary>
        /// Text of the server builder, password included; empty for instances that never built one,
        /// such as Firebird-only instances.
        /// </summary>
        public string ConnectionString => csbMSSQL?.ToString() ?? "";

        private string exConnectionString = "";
        /// <summary>
        /// Extra settings for the server builder. MSSQL_CreateConnectionStringBuilder uses it as
        /// the base string for SQL Server and as a comma-separated key=value list for both MySQL
        /// types.
        /// </summary>
        public string ExConnectionString
        {
            get
            {
                return exConnectionString;
            }
            set
            {
                exConnectionString = value;
                // Only MSSQL gets the fallback; for MySQL an empty value simply adds no extra
                // keys.
                if (string.IsNullOrEmpty(exConnectionString))
                    if (dbType == DatabaseTypes.MSSQL)
                        exConnectionString = MSSQL_defaultConnectionString;
            }
        }

        #region disable hack
        /// <summary>
        /// Outer Firebird transactions pushed by TransactBegin while another was current;
        /// TransactCommit and TransactRollBack pop from it once the current one is gone.
        /// </summary>
        public Stack<FbTransaction> transact => _transact;
        public Stack<DbTransaction> transactMSSQL => _transactMSSQL;
        // объект подключения к БД
        private FbConnection _fCon;

        /// <summary>
        /// Read from outside but replaced only inside the class; Connect assigns a new FbConnection
        /// each time it succeeds, and the cleanup paths set it back to null.
        /// </summary>
        public FbConnection fCon
        {
            get { return _fCon; }
            private set { _fCon = value; }
        }
        private DbConnection _fConMSSQL;

        /// <summary>
        /// Concrete type follows dbType: SqlConnection for MSSQL, OdbcConnection for MySQL_Odbc,
        /// MySqlConnection for MySQL_Net. The query methods cast it back to that type.
        /// </summary>
        public DbConnection fConMSSQL
        {
            get { return _fConMSSQL; }
            private set { _fConMSSQL = value; }
        }
        #endregion
        /// <summary>
        /// Chooses, in order, the open Firebird connection's database, then SQLDataBase when it is
        /// not blank, then the Firebird builder's Database, then empty. A server instance with no
        /// Firebird connection therefore reports SQLDataBase here.
        /// </summary>
        public string Database
        {
            get
            {
                return fCon?.Database
                    ?? (string.IsNullOrWhiteSpace(SQLDataBase) 
                        ? (csb?.Database ?? "")
                        : SQLDataBase);
            }
        }
        // Получить текущую БД на MSSQL
        public string DatabaseMSSQL
        {
            // Prefers the live server connection; without one it reads the builder, and the branch
            // differs by type as below.
            get
            {
                // если соединение установлено, берем у него
                if (_fConMSSQL != null)
                {
                    return _fConMSSQL.Database;
                }
                else
                {
                    // иначе из билдера
                    switch (dbType)
                    {
                        case DatabaseTypes.MSSQL:
                            // For SQL Server this returns DataSource, the server part of the
                            // builder, not the catalog.
                            return ((SqlConnectionStringBuilder)csbMSSQL)?.DataSource ?? "";

                        case DatabaseTypes.MySQL_Odbc:
                        case DatabaseTypes.MySQL_Net:

                            if (csbMSSQL != null)
                            {
                                object val;

                                // DATABASE is only added to the MySQL builders when SQLDataBase is
                                // non-empty, so the missing key returns empty.
                                return (csbMSSQL.TryGetValue("DATABASE", out val))
                                    ? (string)val : "";
                            }

                            return "";
                    }

                    // Firebird and Unknown have no server builder to read.
                    return "";
                }
            }
        }

        // Тип БД
        private DatabaseTypes dbType;

        /// <summary>
        /// Read-only view; the type changes only in the constructors and when Connect(string) turns
        /// Unknown into Firebird.
        /// </summary>
        public DatabaseTypes DatabaseType
        {
            get { return dbType; }
        }


        /// <summary>
        /// Stamped by each shared-connection server query before it runs. With AutoReconnect on, a
        /// gap of more than five hours since this time forces MSSQL_Reconnect first.
        /// </summary>
        public DateTime LastAccessTime { get; set; }
        /// <summary>
        /// Turns on the five-hour idle reconnect; a missing connection triggers a reconnect whether
        /// or not this is set.
        /// </summary>
        public bool AutoReconnect { get; set; }

        #endregion

        #region public props

        /// <summary>
        /// Fixed at construction; used for the SQL Server DataSource, the MySQL_Net SERVER and the
        /// dump host.
        /// </summary>
        public string SQLServer { get; } = "";

        /// <summary>
        /// Settable, but only picked up when the builder is rebuilt (MSSQL_Reconnect,
        /// MSSQL_RefreshConnectionStringBuilder, MSSQL_Connect(string)). It is also passed as the
        /// catalog or schema parameter in the MySQL and SQL Server catalog queries.
        /// </summary>
        public string SQLDataBase { get; set; } = "";

        public string SQLUser { get; } = "";

        public string SQLPass { get; } = "";

        #endregion

        #region private props

        // Статические транзакции ( Цепочка )
        private Stack<FbTransaction> _transact = new Stack<FbTransaction>();
        /// <summary>
        /// MSSQL_Disconnect sets this to null and MSSQL_Connect creates a new one, so
        /// MSSQL_TransactBegin must not run between the two.
        /// </summary>
        private Stack<DbTransaction> _transactMSSQL = new Stack<DbTransaction>();

        // Словарь текущих соединений mysql, где ключи - транзакции подключения mysql
        private readonly Dictionary<MySqlTransaction, MySqlConnection> mySqlConnections = new Dictionary<MySqlTransaction, MySqlConnection>();

        #endregion

        // Метод создание БД
        public static void CreateDB(string databaseName, string exConnectionString = "", string firebirdClientLibraryPath = "")
        {
            // Up to three attempts with a 100 ms pause between them; for example two failures and
            // a success returns normally, while a third failure (i == 2) throws
            // DataBaseCreateException wrapping the last error.
            for (int i = 0; i < 3 /* Firebird может кидать ошибки при создании бд*/; i++)
            {
                try
                {
                    // A bare file name yields an empty directory, in which case nothing is created
                    // and the file goes to the working directory.
                    var path = Path.GetDirectoryName(databaseName);
                    if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }

                    // An existing file is left untouched, so calling this for a database that
                    // already exists only ensures its directory.
                    if (!File.Exists(databaseName))
                    {
                        FbConnection.CreateDatabase(
                            CreateConnectionStringBuilder(databaseName, exConnectionString, firebirdClientLibraryPath).ToString()
                        );
                    }

                    // Success on any attempt leaves the loop at once.
                    break;
                }
                catch (ThreadAbortException) { throw; }
                catch (Exception ex)
                {
                    // Only the last attempt converts the error; earlier ones sleep and try again,
                    // and a thread abort is rethrown unchanged at every attempt.
                    if (i == 2)
                        throw new DataBaseCreateException(databaseName, ex);

                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        // Метод создания бд на MSSQL
        public void MSSQL_CreateDB(string dbName)
        {
            // Firebird and Unknown fall through and do nothing; Firebird files are created by the
            // static CreateDB instead.
            switch (dbType)
            {
                case DatabaseTypes.MSSQL:

                    MSSQL_CreateDB_MSSQL(dbName);
                    return;

                case DatabaseTypes.MySQL_Odbc:
                case DatabaseTypes.MySQL_Net:

                    MSSQL_CreateDB_MySQL(dbName);
                    return;
            }
        }

        /// <summary>
        /// The name is concatenated into the statement as is, so it must be a valid identifier;
        /// Cyrillic_General_CI_AS sets the database collation.
        /// </summary>
        private void MSSQL_CreateDB_MSSQL(string dbName)
        {
            try
            {
                // создаем базу
                MSSQL_QuerryExecuteVoid(" create database " + dbName + " collate Cyrillic_General_CI_AS");
            }
            catch (Exception e)
            {
                // MSSQL_QuerryExecuteVoid wraps the server error, so the server's message is read
                // from the inner exception of that wrapper.
                string innerMessage = e.InnerException.Message;
                // Both the .mdf name and an "already exists" phrase are needed before an existing
                // file is taken over; any other failure is rethrown unchanged.
                if (innerMessage.Contains("\\" + dbName + ".mdf")
                    && (
                        innerMessage.Contains("уже существует") // Russian
                        || innerMessage.Contains("exists") // English
                       )
                   )
                {
                    // Если уже есть файл БД. Попытаемся зацепить его
                    // выбираем путь к файлу
                    Regex mdfPathRegex = new Regex(@"(\S:.*" + dbName + @".mdf)");
                    string dbPath;
                    // The pattern takes a drive letter and colon up to the database's .mdf name;
                    // from a message quoting C:\Data\shop.mdf it returns C:\Data\shop.mdf. No
                    // match, or a path that is not on disk, rethrows the original error.
                    if (mdfPathRegex.Match(innerMessage).Length > 0)
                        dbPath = mdfPathRegex.Match(innerMessage).Value;
                    else
                        throw e;

                    // если хоть чтото неправильно, то выходим
                    if (!new FileInfo(dbPath).Exists)
                        throw e;

                    // просим сервер создать БД с использованием файла БД
                    MSSQL_QuerryExecuteVoid("create database " + dbName + " on (name = " + dbName + ", filename = '" + dbPath + @"') for attach_rebuild_log");

                }
                else
                    throw e;
            }
        }

        /// <summary>
        /// MySQL needs no file handling; the utf8_general_ci collation also fixes the default
        /// character set of the new schema.
        /// </summary>
        private void MSSQL_CreateDB_MySQL(string dbName)
        {
            MSSQL_QuerryExecuteVoid("create database " + dbName + " collate utf8_general_ci");
        }

        /// <summary>
        /// csb is rebuilt on every call, so the client library path and file name given here
        /// replace earlier ones before the connection is opened.
        /// </summary>
        public void Connect(string DBName, string firebirdClientLibraryPath = "")
        {
            if (dbType == DatabaseTypes.Unknown)
                dbType = DatabaseTypes.Firebird;


            // заполняем
            csb = CreateConnectionStringBuilder(DBName, "", firebirdClientLibraryPath);

            Connect();
        }

        /// <summary>
        /// Server types go to MSSQL_Connect; Firebird opens a fresh FbConnection from csb, which
        /// must already be set by a constructor or Connect(string).
        /// </summary>
        public void Connect()
        {

            try
            {
                // This branch returns directly, so a server connect error surfaces from
                // MSSQL_Connect without this method's Firebird cleanup.
                if (dbType == DatabaseTypes.MSSQL || dbType == DatabaseTypes.MySQL_Odbc ||
                    dbType == DatabaseTypes.MySQL_Net)
                {
                    MSSQL_Connect();
                    return;
                }

                //соединение
                fCon = new FbConnection(csb.ToString());
                fCon.Open();
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                // Read before cleanup because fCon is nulled below; both go into the
                // DataBaseConnectionException.
                string connString = fCon?.ConnectionString ?? "";
                string dbName = fCon?.Database ?? "";

                // A connection that failed before opening is still Closed and is only dropped by
                // the null assignment.
                if (fCon != null && fCon.State != ConnectionState.Closed)
                {
                    fCon.Close();
                    fCon.Dispose();
                }

                // Leaving fCon null makes later Firebird queries publish
                // MissingDatabaseConnectionException instead of using a half-built connection.
                fCon = null;
                throw new DataBaseConnectionException(dbName, connString, e);

            }
        }

        /// <summary>
        /// Serializes MSSQL_Connect, MSSQL_Connect(string) and MSSQL_Disconnect so the connected
        /// flag and _fConMSSQL change together.
        /// </summary>
        private object connectLock = new object();

        /// <summary>
        /// The new extra string and rebuilt builder are applied only while disconnected; when
        /// already connected the argument is ignored and the current connection is kept.
        /// </summary>
        public void MSSQL_Connect(string connectionString)
        {
            lock (connectLock)
            {
                // Checked inside the lock so two threads cannot both create a connection.
                if (!connected)
                {
                    ExConnectionString = connectionString;
                    // параметры подключения
                    csbMSSQL = MSSQL_CreateConnectionStringBuilder();
                    MSSQL_Connect();
                }
            }
        }

        /// <summary>
        /// Set only after a successful open and cleared at the end of MSSQL_Disconnect; it is what
        /// makes repeated connects and disconnects no-ops.
        /// </summary>
        private bool connected;

        /// <summary>
        /// Creates the provider connection that matches dbType from csbMSSQL and opens it; the
        /// catch closes, drops and reports a failed attempt.
        /// </summary>
        public void MSSQL_Connect()
        {
            lock (connectLock)
            {
                if (!connected)
                {
                    //соединение
                    try
                    {
                        switch (dbType)
                        {
                            case DatabaseTypes.MSSQL:
                                // подключение к Microsoft SQL
                                _fConMSSQL = new SqlConnection(csbMSSQL.ToString());
                                break;

                            case DatabaseTypes.MySQL_Odbc:
                                _fConMSSQL = new OdbcConnection(csbMSSQL.ToString());
                                break;

                            case DatabaseTypes.MySQL_Net:
                                _fConMSSQL = new MySqlConnection(csbMSSQL.ToString());
                                break;
                        }

                        // транзакции на MSSQL
                        if (_transactMSSQL == null)
                        {
                            _transactMSSQL = new Stack<DbTransaction>();
                        }

                        // Opening happens after the stack is ready; an open failure lands in the
                        // catch below with connected still false.
                        _fConMSSQL?.Open();

                        connected = true;
                    }
                    catch (ThreadAbortException) { }
                    catch (Exception e)
                    {
                        // Captured before the connection is disposed and nulled; the password part
                        // is removed before the text goes into the exception.
                        string connString = fConMSSQL?.ConnectionString ?? "";
                        string dbName = fConMSSQL?.Database ?? "";

                        if (_fConMSSQL != null && _fConMSSQL.State != ConnectionState.Closed)
                        {
                            _fConMSSQL.Close();
                            _fConMSSQL.Dispose();
                        }

                        _fConMSSQL = null;
                        // The runtime re-raises ThreadAbortException at the end of any catch block
                        // unless Thread.ResetAbort is called, so the empty handler above only
                        // keeps it from being wrapped here.
                        throw new DataBaseConnectionException(dbName, GetConnStringMSSQLwithoutPassword(connString), e);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the first ;-separated segment whose trimmed start is "password", in any case.
        /// "Data Source=s;User ID=u;Password=p;Pooling=False" becomes "Data Source=s;User
        /// ID=u;;Pooling=False", then ";;" collapses to give "Data Source=s;User
        /// ID=u;Pooling=False". Null or empty input comes back unchanged.
        /// </summary>
        public static string GetConnStringMSSQLwithoutPassword(string connStringMSSQL)
        {
            string connString = connStringMSSQL;
            if (!string.IsNullOrEmpty(connString))
            {
                // TrimStart lets " Password=p" after a space still match; only the first matching
                // segment is taken.
                var passwordPart = connString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Where(p =>
                    p.TrimStart().StartsWith("password", StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                if (passwordPart != null)
                {
                    // Replace removes every occurrence of that exact segment text, then the
                    // doubled separator it leaves is collapsed once.
                    connString = connString.Replace(passwordPart, "").Replace(";;", ";");
                }
            }

            return connString;
        }

        /// <summary>
        /// Firebird shutdown in three stages: commit the current transaction, commit every stacked
        /// one from the top down, then close the connection. Each stage publishes its own error, so
        /// a failure in one does not stop the next, and pending work is committed rather than
        /// rolled back.
        /// </summary>
        public void Disconnect()
        {
            // Read first because Database consults fCon, which is cleared at the end.
            string dbName = Database;
            //закрытие транзакций
            try
            {
                if (_curTransact != null)
                {
                    // _curTransact is not cleared here; the loop below overwrites it and the
                    // finally block nulls it.
                    _curTransact.Commit();
                    _curTransact.Dispose();
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                ExceptionManager.Publish(new DatabaseDisconnectException(dbName, e));
            }

            try
            {
                // Pops innermost first; the first failing commit ends the loop, and the remaining
                // stacked transactions stay on the stack.
                if (_transact != null)
                    while (_transact.Count > 0)
                    {
                        _curTransact = _transact.Pop();
                        _curTransact.Commit();
                        _curTransact.Dispose();

                    }
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                ExceptionManager.Publish(new DatabaseDisconnectException(dbName, e));
            }
            finally
            {

                // Runs even after a failed commit so no disposed transaction is left as current.
                _curTransact = null;

            }

            // закрытие соединения
            try
            {
                // Uses the field, not Database, and nulls it in finally so a later Connect starts
                // clean.
                if (_fCon != null)
                {
                    _fCon.Close();
                    _fCon.Dispose();

                }
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                ExceptionManager.Publish(new DatabaseDisconnectException(dbName, e));
            }
            finally
            {
                _fCon = null;
            }
        }

        /// <summary>
        /// Same staged shutdown as Disconnect for the server connection, under connectLock and only
        /// when connected; it also clears the provider pool and leaves _transactMSSQL null for
        /// MSSQL_Connect to recreate.
        /// </summary>
        public void MSSQL_Disconnect()
        {
            lock (connectLock)
            {
                // When not connected nothing runs, including the transaction commits, so a call
                // after a failed connect is harmless.
                if (connected)
                {
                    // Taken before the connection is closed, because DatabaseMSSQL prefers the
                    // live connection.
                    string dbName = DatabaseMSSQL;

                    //закрытие транзакций
                    try
                    {
                        if (_curTransactMSSQL != null)
                        {
                            _curTransactMSSQL.Commit();
                            _curTransactMSSQL.Dispose();
                        }
                    }
                    catch (ThreadAbortException) { }
                    catch (Exception e)
                    {
                        ExceptionManager.Publish(new DatabaseDisconnectException(dbName, e));
                    }
                    finally
                    {

                        _curTransactMSSQL = null;

                    }

                    try
                    {
                        // Commits stacked outer transactions innermost first; the first failure is
                        // published and ends the loop.
                        if (_transactMSSQL != null)
                            while (_transactMSSQL.Count > 0)
                            {
                                _curTransactMSSQL = _transactMSSQL.Pop();
                                _curTransactMSSQL.Commit();
                                _curTransactMSSQL.Dispose();
                            }
                    }
                    catch (ThreadAbortException) { }
                    catch (Exception e)
                    {
                        ExceptionManager.Publish(new DatabaseDisconnectException(dbName, e));
                    }
                    finally
                    {

                        _curTransactMSSQL = null;
                        // The stack itself is dropped; MSSQL_Connect creates a new one.
                        _transactMSSQL = null;
                    }

                    // закрытие соединения
                    try
                    {
                        if (_fConMSSQL != null)
                        {
                            try
                            {
                                // Clearing the pool for this connection keeps the next open from
                                // reusing the same physical session; errors from ClearPool are
                                // ignored so Close still runs.
                                var mySqlConnection = _fConMSSQL as MySqlConnection;
                                if (mySqlConnection != null)
                                    MySqlConnection.ClearPool(mySqlConnection);
                                else
                                {
                                    var sqlConnection = _fConMSSQL as SqlConnection;
                                    if (sqlConnection != null)
                                        SqlConnection.ClearPool(sqlConnection);
                                }
                            }
                            catch
                            {
                            }

                            _fConMSSQL.Close();
                            _fConMSSQL.Dispose();

                        }
                    }
                    catch (ThreadAbortException) { }
                    catch (Exception e)
                    {
                        ExceptionManager.Publish(new DatabaseDisconnectException(dbName, e));
                    }
                    finally
                    {
                        _fConMSSQL = null;
                    }

                    // Reset even when a stage failed, so the next MSSQL_Connect always builds a
                    // new connection.
                    connected = false;
                }
            }
        }

        /// <summary>
        /// Делает реконнект к общей БД на основании имеющихся настроек.
        /// </summary>
        public void MSSQL_Reconnect()
        {
            // Disconnect commits pending transactions first, then the builder is rebuilt so
            // changes to SQLDataBase or ExConnectionString take effect on the new connection.
            MSSQL_Disconnect();
            // Any MSSQL_Connect failure propagates from here as DataBaseConnectionException; the
            // debug line is only written after success.
            csbMSSQL = MSSQL_CreateConnectionStringBuilder();

            // коннект
            MSSQL_Connect();

            if (log.IsDebugEnabled)
            {
                log.Debug(LogMessages.Log_ReconnectComplete);
            }
        }


        // Получение данных
        public object QuerryExecuteSellect(string querry, object[] param, int timeout = 15) //where timeout - в секундах
        {
            // Firebird select on the shared connection. It returns a DataSet on success and null
            // otherwise: a missing connection, a failed reconnect and a failed query are published
            // through ExceptionManager rather than thrown, so callers must check for null.
            if (_fCon == null)
            {
                ExceptionManager.Publish(new MissingDatabaseConnectionException());
                return null;
            }

            // Connect replaces fCon with a new opened connection built from csb; the old object is
            // disposed first.
            if (_fCon.State == ConnectionState.Closed)
            {
                try
                {
                    _fCon.Dispose();
                    Connect();
                }
                catch (ThreadAbortException) { return null; }
                catch (Exception e)
                {
                    ExceptionManager.Publish(e);
                    return null;
                }
            }

            FbCommand _com = null;
            try
            {
                _com = new FbCommand(querry, fCon);
                // Seconds; the default 15 applies unless the caller passes another value.
                _com.CommandTimeout = timeout;

                if (_curTransact != null)
                {
                    _com.Transaction = _curTransact;
                }

                // Values are added unnamed in array order and bind to the '?' markers by position,
                // so the array must match the markers one for one.
                if (param != null)
                {
                    // подстановка данных
                    foreach (object p in param)
                    {
                        FbParameter _par = _com.CreateParameter();
                        _par.Value = p;
                        _com.Parameters.Add(_par);
                    }
                }

                // Адаптер
                var _dataSet = new DataSet();
                using (FbDataAdapter _da = new FbDataAdapter(_com))
                {
                    _da.Fill(_dataSet);
                }

                return _dataSet;
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                // Only the current transaction is rolled back and disposed; transactions waiting
                // on the stack are left as they are.
                if (_curTransact != null)
                {
                    _curTransact.Rollback();
                    TransactDispose();
                }

                // The connection is left Closed rather than null, so the next Firebird query takes
                // the reconnect branch at the top.
                fCon?.Close();

                ExceptionManager.Publish(new CommandExecuteException(querry, fCon.State, "", e));
            }
            finally
            {
                _com?.Dispose();
            }

            return null;
        }

        /// <summary>
        /// Метод модификации текста запроса для firebird
        /// </summary>
        /// <param name="queryText"></param>
        /// <returns></returns>
        private string ModifyQueryTextToFirebird(string queryText)
        {
            // Single limit count
            // Множественный limit не работает
            {
                // Turns one trailing " limit N" (or, failing that, " top N") into Firebird's
                // "first N". Example: "select a from t limit 10" drops " limit 10" and gives
                // "select first 10 a from t".
                string res = queryText;

                string limitText = " limit ";

                // Case-insensitive, with surrounding spaces, so a column named limited is not
                // matched.
                int limitIndex = res.IndexOf(limitText, StringComparison.InvariantCultureIgnoreCase);
                if (limitIndex == -1)
                {
                    // могут быть старые запросы
                    limitText = " top ";
                    limitIndex = res.IndexOf(limitText, StringComparison.InvariantCultureIgnoreCase);
                }

                // A match at index 0 or none leaves the text unchanged.
                if (limitIndex > 0)
                {
                    int limCountStartIndex = limitIndex + limitText.Length;
                    // The count runs to the next space or to the end of the text, so "limit 10
                    // offset 5" yields "10".
                    int limCountEndIndex = res.IndexOf(" ", limCountStartIndex);
                    if (limCountEndIndex == -1)
                    {
                        limCountEndIndex = res.Length;
                    }

                    // Convert.ToInt32 throws FormatException when the count is not a literal
                    // number, such as a '?' marker.
                    int limCount = Convert.ToInt32(res.Substring(limCountStartIndex, limCountEndIndex - limCountStartIndex));

                    // Replace is case-sensitive and touches every lowercase "select " in the text,
                    // so subqueries also receive the same first N.
                    res = res.Remove(limitIndex, limCountEndIndex - limitIndex).Replace("select ", string.Format("select first {0} ", limCount));
                }

                return res;
            }
        }

        // Получение данных
        public DataSet MSSQL_QuerryExecuteSellect(string queryText, object[] param, int commandTimeout = -1)
        {
            // For Firebird the query text is rewritten by ModifyQueryTextToFirebird and executed
            // by QuerryExecuteSellect, which returns null instead of throwing on failure.
            if (dbType == DatabaseTypes.Firebird)
            {
                return QuerryExecuteSellect(ModifyQueryTextToFirebird(queryText), param, commandTimeout) as DataSet;
            }

            // Если соединения нет, пробуем сделать реконнект.
            // Для содинения типа DP_MYSQL_NET в случае его недоступности происходит ошибка. Будет происходить реконнект
            // в репитере, но метод должен вернуть ошибку
            if ((AutoReconnect && (DateTime.Now - LastAccessTime).TotalHours > 5) || _fConMSSQL == null)
            {
                MSSQL_Reconnect();
            }

            // дата последнего использования соединения
            LastAccessTime = DateTime.Now;

            // Still null after a reconnect attempt means no connection could be made.
            if (_fConMSSQL == null)
                throw new MissingDatabaseConnectionException();

            // Closed rebuilds the connection through MSSQL_Reconnect; Broken reopens the same
            // object. Any other state, Open included, is used as is.
            switch (_fConMSSQL.State)
            {
                case ConnectionState.Closed:
                    try
                    {
                        MSSQL_Reconnect();
                    }
                    catch (ThreadAbortException) { return null; }
                    catch (Exception e)
                    {
                        throw new CommandExecuteException(queryText, ConnectionState.Closed, "", e);
                    }
                    break;
                case ConnectionState.Broken:
                    try
                    {
                        _fConMSSQL.Close();
                        _fConMSSQL.Open();
                    }
                    catch (ThreadAbortException) { return null; }
                    catch (Exception e)
                    {
                        throw new CommandExecuteException(queryText, ConnectionState.Broken, "", e);
                    }
                    break;
            }

            // Each provider gets its own command type. SQL Server and MySQL_Net commands have
            // their '?' markers rewritten to @p1, @p2 and so on by their parsers, while the ODBC
            // command keeps '?' because ODBC binds by position.
            DbCommand _com;
            try
            {
                switch (dbType)
                {
                    case DatabaseTypes.MSSQL:

                        _com = new SqlCommand(queryText, (SqlConnection)fConMSSQL);

                        // параметры
                        if (param != null)
                        {
                            MSSQL_ParamParser_MSSQL((SqlCommand)_com, param, null);
                        }

                        break;

                    case DatabaseTypes.MySQL_Odbc:

                        _com = new OdbcCommand(queryText, (OdbcConnection)fConMSSQL);

                        // параметры
                        if (param != null)
                        {
                            MSSQL_ParamParser_Odbc((OdbcCommand)_com, param, null);
                        }

                        break;
                    case DatabaseTypes.MySQL_Net:

                        _com = new MySqlCommand(queryText, (MySqlConnection)fConMSSQL);

                        // параметры
                        if (param != null)
                        {
                            MSSQL_ParamParser_MySql((MySqlCommand)_com, param);
                        }

                        break;
                    // Firebird never reaches here and Unknown gets no command, so the caller
                    // receives null.
                    default:
                        return null;
                }

                // SqlClient requires a command to carry the pending transaction of its connection,
                // so every command is given the current one.
                if (_curTransactMSSQL != null)
                {
                    _com.Transaction = _curTransactMSSQL;
                }

                // -1 keeps the provider's default timeout.
                if (commandTimeout > -1)
                {
                    _com.CommandTimeout = commandTimeout;
                }
            }
            catch (ThreadAbortException) { return null; }
            catch (Exception e)
            {
                // A failure while building the command rolls back the current transaction and
                // closes the connection; the next call then sees Closed and reconnects.
                if (_curTransactMSSQL != null)
                {
                    _curTransactMSSQL.Rollback();
                    MSSQL_TransactDispose();
                }

                fConMSSQL?.Close();

                throw new CommandExecuteException(queryText, fConMSSQL.State, "", e);
            }

            // Failures during Fill are wrapped and rethrown without touching the transaction or
            // the connection, unlike the build stage above.
            DbDataAdapter _da = null;
            try
            {
                // Адаптер
                switch (dbType)
                {
                    case DatabaseTypes.MSSQL:
                        _da = new SqlDataAdapter((SqlCommand)_com);
                        break;
                    case DatabaseTypes.MySQL_Odbc:
                        _da = new OdbcDataAdapter((OdbcCommand)_com);
                        break;
                    case DatabaseTypes.MySQL_Net:
                        _da = new MySqlDataAdapter((MySqlCommand)_com);
                        break;
                }

                DataSet ds = new DataSet();
                _da.Fill(ds);

                return ds;
            }
            catch (ThreadAbortException) { return null; }
            catch (Exception e)
            {

                throw new CommandExecuteException(queryText, fConMSSQL.State, "", e);
            }
            finally
            {
                // Adapter and command are disposed; the returned DataSet does not depend on them.
                _da?.Dispose();
                _com?.Dispose();
            }
        }

        public DbDataReader MSSQL_ExecuteReader(string queryText, object[] param = null, int commandTimeout = -1)
        {
            // Same reconnect and command steps as MSSQL_QuerryExecuteSellect, but the open reader
            // is returned. Firebird has no reader path and throws NotImplementedException.
            if (dbType == DatabaseTypes.Firebird)
                throw new NotImplementedException();

            // Если соединения нет, пробуем сделать реконнект.
            // Для содинения типа DP_MYSQL_NET в случае его недоступности происходит ошибка. Будет происходить реконнект
            // в репитере, но метод должен вернуть ошибку
            if ((AutoReconnect && (DateTime.Now - LastAccessTime).TotalHours > 5) || _fConMSSQL == null)
            {
                MSSQL_Reconnect();
            }

            LastAccessTime = DateTime.Now;

            if (_fConMSSQL == null)
                throw new MissingDatabaseConnectionException();

            switch (_fConMSSQL.State)
            {
                case ConnectionState.Closed:
                    try
                    {
                        MSSQL_Reconnect();
                    }
                    catch (ThreadAbortException) { return null; }
                    catch (Exception e)
                    {
                        throw new CommandExecuteException(queryText, ConnectionState.Closed, "", e);
                    }
                    break;
                case ConnectionState.Broken:
                    try
                    {
                        _fConMSSQL.Close();
                        _fConMSSQL.Open();
                    }
                    catch (ThreadAbortException) { return null; }
                    catch (Exception e)
                    {
                        throw new CommandExecuteException(queryText, ConnectionState.Broken, "", e);
                    }
                    break;
            }

            DbCommand _com;
            try
            {
                switch (dbType)
                {
                    case DatabaseTypes.MSSQL:

                        _com = new SqlCommand(queryText, (SqlConnection)fConMSSQL);

                        // параметры
                        if (param != null)
                        {
                            MSSQL_ParamParser_MSSQL((SqlCommand)_com, param, null);
                        }

                        break;

                    case DatabaseTypes.MySQL_Odbc:

                        _com = new OdbcCommand(queryText, (OdbcConnection)fConMSSQL);

                        // параметры
                        if (param != null)
                        {
                            MSSQL_ParamParser_Odbc((OdbcCommand)_com, param, null);
                        }

                        break;
                    case DatabaseTypes.MySQL_Net:

                        _com = new MySqlCommand(queryText, (MySqlConnection)fConMSSQL);

                        // параметры
                        if (param != null)
                        {
                            MSSQL_ParamParser_MySql((MySqlCommand)_com, param);
                        }

                        break;
                    default:
                        return null;
                }

                if (_curTransactMSSQL != null)
                {
                    _com.Transaction = _curTransactMSSQL;
                }

                if (commandTimeout > -1)
                {
                    _com.CommandTimeout = commandTimeout;
                }
            }
            catch (ThreadAbortException) { return null; }
            catch (Exception e)
            {
                if (_curTransactMSSQL != null)
                {
                    _curTransactMSSQL.Rollback();
                    MSSQL_TransactDispose();
                }

                fConMSSQL?.Close();

                throw new CommandExecuteException(queryText, fConMSSQL.State, "", e);
            }

            // The caller owns the reader and must dispose it. Under SqlClient, another command
            // cannot run on the shared connection while it stays open unless the connection string
            // enables multiple active result sets.
            DbDataReader reader = null;
            try
            {
                switch (dbType)
                {
                    case DatabaseTypes.MSSQL:
                        reader = ((SqlCommand)_com).ExecuteReader();
                        break;
                    case DatabaseTypes.MySQL_Odbc:
                        reader = ((OdbcCommand)_com).ExecuteReader();
                        break;
                    case DatabaseTypes.MySQL_Net:
                        reader = ((MySqlCommand)_com).ExecuteReader();
                        break;
                }

                // Null only for a type outside the three server types, which returned earlier
                // anyway.
                return reader;
            }
            catch (ThreadAbortException) { return null; }
            catch (Exception e)
            {
                reader?.Dispose();

                throw new CommandExecuteException(queryText, fConMSSQL.State, "", e);
            }
            finally
            {
                // Only the command is disposed; the reader stays with the caller.
                _com?.Dispose();
            }
        }

        /// <summary>
        /// Same connection handling as the other shared-connection methods; returns the first
        /// column of the first row, null when there are no rows and DBNull when that value is SQL
        /// NULL.
        /// </summary>
        public object MSSQL_ExecuteScalar(string queryText, object[] param = null, int commandTimeout = -1)
        {
            if (dbType == DatabaseTypes.Firebird)
                throw new NotImplementedException();

            // Если соединения нет, пробуем сделать реконнект.
            // Для содинения типа DP_MYSQL_NET в случае его недоступности происходит ошибка. Будет происходить реконнект
            // в репитере, но метод должен вернуть ошибку
            if ((AutoReconnect && (DateTime.Now - LastAccessTime).TotalHours > 5) || _fConMSSQL == null)
            {
                MSSQL_Reconnect();
            }

            LastAccessTime = DateTime.Now;

            if (_fConMSSQL == null)
                throw new MissingDatabaseConnectionException();

            switch (_fConMSSQL.State)
            {
                case ConnectionState.Closed:
                    try
                    {
                        MSSQL_Reconnect();
                    }
                    catch (ThreadAbortException) { return null; }
                    catch (Exception e)
                    {
                        throw new CommandExecuteException(queryText, ConnectionState.Closed, "", e);
                    }
                    break;
                case ConnectionState.Broken:
                    try
                    {
                        _fConMSSQL.Close();
                        _fConMSSQL.Open();
                    }
                    catch (ThreadAbortException) { return null; }
                    catch (Exception e)
                    {
                        throw new CommandExecuteException(queryText, ConnectionState.Broken, "", e);
                    }
                    break;
            }

            DbCommand _com;
            try
            {
                switch (dbType)
                {
                    case DatabaseTypes.MSSQL:

                        _com = new SqlCommand(queryText, (SqlConnection)fConMSSQL);

                        // параметры
                        if (param != null)
                        {
                            MSSQL_ParamParser_MSSQL((SqlCommand)_com, param, null);
                        }

                        break;

                    case DatabaseTypes.MySQL_Odbc:

                        _com = new OdbcCommand(queryText, (OdbcConnection)fConMSSQL);

                        // параметры
                        if (param != null)
                        {
                            MSSQL_ParamParser_Odbc((OdbcCommand)_com, param, null);
                        }

                        break;
                    case DatabaseTypes.MySQL_Net:

                        _com = new MySqlCommand(queryText, (MySqlConnection)fConMSSQL);

                        // параметры
                        if (param != null)
                        {
                            MSSQL_ParamParser_MySql((MySqlCommand)_com, param);
                        }

                        break;
                    default:
                        return null;
                }

                if (_curTransactMSSQL != null)
                {
                    _com.Transaction = _curTransactMSSQL;
                }

                if (commandTimeout > -1)
                {
                    _com.CommandTimeout = commandTimeout;
                }
            }
            catch (ThreadAbortException) { return null; }
            catch (Exception e)
            {
                if (_curTransactMSSQL != null)
                {
                    _curTransactMSSQL.Rollback();
                    MSSQL_TransactDispose();
                }

                fConMSSQL?.Close();

                throw new CommandExecuteException(queryText, fConMSSQL.State, "", e);
            }

            object res = null;
            try
            {
                switch (dbType)
                {
                    case DatabaseTypes.MSSQL:
                        res = ((SqlCommand)_com).ExecuteScalar();
                        break;
                    case DatabaseTypes.MySQL_Odbc:
                        res = ((OdbcCommand)_com).ExecuteScalar();
                        break;
                    case DatabaseTypes.MySQL_Net:
                        res = ((MySqlCommand)_com).ExecuteScalar();
                        break;
                }

                // The value is returned untouched, so callers convert it themselves.
                return res;
            }
            catch (ThreadAbortException) { return null; }
            catch (Exception e)
            {
                throw new CommandExecuteException(queryText, fConMSSQL.State, "", e);
            }
            finally
            {
                _com?.Dispose();
            }
        }

        /// <summary>
        /// Возвращает выражение SQL, отбрасывающее время у поля даты
        /// </summary>
        public string GetSQLStringDateFromDateTime(string field)
        {
            // Returns SQL text, not a value. For SQL Server, datediff(dd, 0, x) counts whole days
            // from base date 0 and dateadd adds them back to it, giving midnight of x's day.
            switch (dbType)
            {
                case DatabaseTypes.MSSQL:
                    // The field text is inserted as is, so it may be any column or expression.
                    return "dateadd(dd, 0, datediff(dd, 0, " + field + "))";

                case DatabaseTypes.MySQL_Odbc:
                case DatabaseTypes.MySQL_Net:
                    // MySQL casts to DATE directly; the result is a date value rather than a
                    // datetime at midnight.
                    return "CAST(" + field + " AS DATE)";

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Возвращает выражение SQL, выделяющее месяц из поля даты
        /// </summary>
        public string GetSQLStringMonthFromDateTime(string field)
        {
            // The two dialects give different kinds of result: SQL Server returns the first day of
            // the field's month, MySQL returns the month number 1 to 12.
            switch (dbType)
            {
                case DatabaseTypes.MSSQL:
                    // Months since the base year 1900 are (year-1900)*12 + month - 1; for month 3
                    // of the fifth year after 1900 that is 5*12+3-1 = 62, and dateadd from base 0
                    // lands on the first of that March.
                    return "dateadd(month,((year(" + field + ")-1900)*12)+month(" + field + ")-1,0)";

                case DatabaseTypes.MySQL_Odbc:
                case DatabaseTypes.MySQL_Net:
                    // Only the month number is kept, so the same month in different years gives
                    // the same value.
                    return "MONTH(CAST(" + field + " AS DATE))";

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Firebird statement on its own connection and transaction, committed at once. It needs
        /// csb, does not touch fCon or _curTransact, and its changes stay even if the shared
        /// transaction is rolled back later.
        /// </summary>
        public void QuerryExecuteVoidWithConnect(string queryText, object[] param, int commandTimeout = -1)
        {
            if (csb == null)
                throw new MissingDatabaseNameException();

            FbConnection _conn = null;
            FbTransaction _transaction = null;
            FbCommand _com = null;

            try
            {
                //соединение
                _conn = new FbConnection(csb.ToString());
                // A new connection per call, disposed in finally; pooling is off in the Firebird
                // builder, so each call opens a fresh attachment.
                _conn.Open();

                //комманда
                _com = new FbCommand(queryText, _conn);

                if (param != null)
                {
                    //подстановка данных
                    foreach (object p in param)
                    {
                        FbParameter _par = _com.CreateParameter();
                        _par.Value = p;
                        _com.Parameters.Add(_par);
                    }
                }

                //транзакция
                _transaction = _conn.BeginTransaction();
                // The command must be attached to this connection's transaction before it
                // executes.
                _com.Transaction = _transaction;
                // таймаут
                if (commandTimeout > -1)
                {
                    _com.CommandTimeout = commandTimeout;
                }
                //выполнение запроса
                _com.ExecuteNonQuery();
                //фиксация транзакции
                _transaction.Commit();
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                // Rollback happens only when the transaction was started; errors before that
                // (open, parameters) are wrapped without it.
                if (_transaction != null)
                {
                    _transaction.Rollback();
                    _transaction.Dispose();
                }

                throw new CommandExecuteException(queryText, e);
            }
            finally
            {
                _com?.Dispose();
                _conn?.Dispose();

            }
        }

        /// <summary>
        /// Convenience overload with no cancellation.
        /// </summary>
        public Task<DataSet> MSSQL_QueryExecuteSelectWithConnectAsync(string queryText, object[] param, int commandTimeout = -1)
        {
            return MSSQL_QueryExecuteSelectWithConnectAsync(queryText, param, CancellationToken.None, commandTimeout);
        }

        /// <summary>
        /// Only MySQL_Net runs truly asynchronously. Other types run
        /// MSSQL_QuerryExecuteSellectWithConnect on the thread pool, where the token is not
        /// observed.
        /// </summary>
        public async Task<DataSet> MSSQL_QueryExecuteSelectWithConnectAsync(string queryText, object[] param, CancellationToken cancelToken, int commandTimeout = -1)
        {
            if (dbType != DatabaseTypes.MySQL_Net)
            {
                return await Task.Run(() => MSSQL_QuerryExecuteSellectWithConnect(queryText, param, commandTimeout))
                    .ConfigureAwait(false);
            }

            try
            {
                // At most two attempts, each with a new adapter and therefore a new connection.
                int attemptNum = 0;
                while (true)
                {
                    // The adapter is built from the connection string, so it opens and closes its
                    // own connection during Fill.
                    using (MySqlDataAdapter adapter = CreateMySqlDataAdapter(queryText, param, commandTimeout))
                    {
                        try
                        {
                            DataSet commandResult = new DataSet();
                            await adapter.FillAsync(commandResult, cancelToken).ConfigureAwait(false);
                            return commandResult;
                        }
                        catch (Exception ex)
                        {
                            // The first failure raises attemptNum to 1 and is retried only when
                            // CheckInnerException matches an EndOfStreamException; any other
                            // error, or the second failure (attemptNum 2), is rethrown.
                            if (++attemptNum == 2 || !ex.CheckInnerException(e => e is EndOfStreamException))
                            {
                                throw;
                            }

                            try
                            {
                                // A failure to log the retry is ignored so it cannot replace the
                                // original error.
                                log.Error(LogMessages.Log_SecondAttemptQueryExecute, ex);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation and thread aborts pass through unwrapped; everything else,
                // including the rethrow above, becomes one CommandExecuteException.
                throw;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CommandExecuteException(queryText, e);
            }
        }

        /// <summary>
        /// Метод выполнения запроса через отдельное соединение
        /// </summary>
        /// <returns>создает и возвращает DataSet с результатами</returns>
        public DataSet MSSQL_QuerryExecuteSellectWithConnect(string queryText, object[] param, int commandTimeout = -1)
        {
            // Runs a select on a connection of its own and returns the DataSet. Firebird instances
            // usually have no server builder and get MissingDatabaseNameException here; a builder
            // that exists for Firebird or Unknown returns null below.
            if (csbMSSQL == null)
                throw new MissingDatabaseNameException();

            DbConnection _conn = null;
            DbCommand _com = null;
            DbDataAdapter _da = null;
            DataSet commandResult = null;

            try
            {
                switch (dbType)
                {
                    case DatabaseTypes.MSSQL:
                        _conn = new SqlConnection(csbMSSQL.ToString());
                        _conn.Open();
                        _com = new SqlCommand(queryText, (SqlConnection)_conn);

                        if (param != null)
                        {
                            MSSQL_ParamParser_MSSQL((SqlCommand)_com, param, null);
                        }
                        break;

                    case DatabaseTypes.MySQL_Odbc:
                        _conn = new OdbcConnection(csbMSSQL.ToString());
                        _conn.Open();
                        _com = new OdbcCommand(queryText, (OdbcConnection)_conn);

                        if (param != null)
                        {
                            MSSQL_ParamParser_Odbc((OdbcCommand)_com, param, null);
                        }
                        break;
                    case DatabaseTypes.MySQL_Net:
                        // MySQL_Net builds neither connection nor command here; its adapter below
                        // carries both.
                        break;

                    default:
                        return null;
                }

                // _com is null for MySQL_Net, whose timeout is applied inside
                // CreateMySqlDataAdapter.
                if (_com != null && commandTimeout > -1)
                {
                    _com.CommandTimeout = commandTimeout;
                }

                // адаптер
                switch (dbType)
                {
                    case DatabaseTypes.MSSQL:
                        _da = new SqlDataAdapter((SqlCommand)_com);
                        break;
                    case DatabaseTypes.MySQL_Odbc:
                        _da = new OdbcDataAdapter((OdbcCommand)_com);
                        break;
                    case DatabaseTypes.MySQL_Net:
                        // The adapter's own SelectCommand receives the parameters and timeout.
                        _da = CreateMySqlDataAdapter(queryText, param, commandTimeout);
                        break;
                }

                // Same two-attempt rule as the async variant: only MySQL_Net retries, and only on
                // an EndOfStreamException in the chain.
                int attemptNum = 0;
                while (true)
                {
                    try
                    {
                        commandResult = new DataSet();
                        _da.Fill(commandResult);
                        break;
                    }
                    catch (Exception ex)
                    {
                        // Example: an SQL Server failure rethrows at once; a first MySQL_Net
                        // end-of-stream failure makes attemptNum 1 and retries; a second makes it
                        // 2 and rethrows.
                        if (dbType != DatabaseTypes.MySQL_Net || ++attemptNum == 2 || !ex.CheckInnerException(e => e is EndOfStreamException))
                        {
                            throw;
                        }

                        // The failed adapter is disposed and dropped before a replacement is made;
                        // dispose errors are ignored.
                        if (_da != null)
                        {
                            try
                            {
                                try
                                {
                                    _da.Dispose();
                                }
                                catch
                                {
                                }
                            }
                            finally
                            {
                                _da = null;
                            }
                        }

                        // The partly filled result is dropped; the next pass allocates a fresh
                        // DataSet.
                        if (commandResult != null)
                        {
                            try
                            {
                                try
                                {
                                    commandResult.Dispose();
                                }
                                catch
                                {
                                }
                            }
                            finally
                            {
                                commandResult = null;
                            }
                        }

                        // A new adapter means a new connection for the retry.
                        _da = CreateMySqlDataAdapter(queryText, param, commandTimeout);

                        try
                        {
                            log.Error(LogMessages.Log_SecondAttemptQueryExecute, ex);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CommandExecuteException(queryText, e);
            }
            finally
            {
                // Adapter, command and connection are all released; the DataSet survives and is
                // returned below.
                _da?.Dispose();
                _com?.Dispose();
                _conn?.Dispose();
            }

            // Null after a thread abort, since no DataSet was produced.
            return commandResult;
        }

        /// <summary>
        /// Opens a dedicated MySqlConnection, starts a transaction on it and records the pair in
        /// mySqlConnections. The caller passes the returned transaction to
        /// MySqlQueryExecuteVoidWithTransactionAsync and must end it with MySqlCommitTransaction or
        /// MySqlRollbackTransaction, which release the connection.
        /// </summary>
        public async Task<MySqlTransaction> MySqlBeginTransactionAsync()
        {
            try
            {
                MySqlConnection mySqlConnection = new MySqlConnection(csbMSSQL.ToString());
                await mySqlConnection.OpenAsync().ConfigureAwait(false);

                MySqlTransaction mySqlTransaction = mySqlConnection.BeginTransaction();

                // The indexer adds or replaces, so the transaction object is the key used to find
                // its connection later.
                mySqlConnections[mySqlTransaction] = mySqlConnection;

                return mySqlTransaction;
            }
            catch (Exception e)
            {
                throw new TransactBeginException(e);
            }
        }

        /// <summary>
        /// Null is a no-op. On success the connection is disposed and its entry removed; on failure
        /// the transaction is rolled back, which also disposes and removes, and the commit error is
        /// wrapped.
        /// </summary>
        public void MySqlCommitTransaction(MySqlTransaction transaction)
        {
            if (transaction != null)
            {
                try
                {
                    // Commit comes before disposing the connection, which would otherwise end the
                    // transaction unfinished.
                    transaction.Commit();

                    if (mySqlConnections.ContainsKey(transaction))
                    {
                        mySqlConnections[transaction].Dispose();
                        mySqlConnections.Remove(transaction);
                    }

                    transaction.Dispose();
                }
                catch (Exception e)
                {
                    // If this rollback also fails, its TransactRollbackException escapes instead
                    // of the commit error.
                    MySqlRollbackTransaction(transaction);

                    throw new TransactCommitException(e);
                }
            }
        }

        /// <summary>
        /// Runs a statement on the connection registered for the transaction. It returns the
        /// affected-row count, or LAST_INSERT_ID when getLastInsertId is set; every failure,
        /// including the checks below, is wrapped in CommandExecuteException.
        /// </summary>
        public async Task<int> MySqlQueryExecuteVoidWithTransactionAsync(
            MySqlTransaction transaction,
            string queryText,
            object[] param,
            bool getLastInsertId = false,
            CancellationToken ct = default)
        {
            try
            {
                if (transaction == null)
                {
                    throw new ArgumentNullException(nameof(transaction));
                }

                // Transactions not begun by MySqlBeginTransactionAsync, or already committed or
                // rolled back, have no entry and fail here.
                if (!mySqlConnections.ContainsKey(transaction))
                {
                    throw new Exception();
                }

                MySqlConnection mySqlConnection = mySqlConnections[transaction];

                // обновляем текст запроса - заменяем '?' на '@p<номер параметра>'
                string commandText = MSSQL_ParamParser_MySql_UpdateCommandText(queryText);
                // создаем параметры
                MySqlParameter[] parameters = MSSQL_ParamParser_MySql_CreateParameters(param);
                // выполняем команду
                int result = await MySqlHelper.ExecuteNonQueryAsync(mySqlConnection, commandText, ct, parameters).ConfigureAwait(false);

                if (getLastInsertId)
                {
                    // LAST_INSERT_ID is read on the same connection, so it is the id produced in
                    // this session; Convert.ToInt32 throws OverflowException for ids above
                    // int.MaxValue.
                    result = Convert.ToInt32(await MySqlHelper.ExecuteScalarAsync(mySqlConnection, "SELECT LAST_INSERT_ID();", ct).ConfigureAwait(false));
                }

                return result;
            }
            catch (Exception e)
            {
                throw new CommandExecuteException(queryText, e);
            }
        }

        /// <summary>
        /// Mirrors MySqlCommitTransaction: rollback, then dispose the connection and drop its
        /// entry. Null is a no-op, and failures become TransactRollbackException.
        /// </summary>
        public void MySqlRollbackTransaction(MySqlTransaction transaction)
        {
            if (transaction != null)
            {
                try
                {
                    transaction.Rollback();

                    if (mySqlConnections.ContainsKey(transaction))
                    {
                        mySqlConnections[transaction].Dispose();
                        mySqlConnections.Remove(transaction);
                    }

                    transaction.Dispose();
                }
                catch (Exception e)
                {
                    throw new TransactRollbackException(e);
                }
            }
        }

        private MySqlDataAdapter CreateMySqlDataAdapter(string queryText, object[] param, int commandTimeout)
        {
            // Constructed from the connection string, so the adapter creates its own connection
            // and manages it during Fill.
            MySqlDataAdapter mySqlDataAdapter = new MySqlDataAdapter(queryText, csbMSSQL.ToString());

            // параметры
            if (param != null)
            {
                MSSQL_ParamParser_MySql(mySqlDataAdapter.SelectCommand, param);
            }

            if (commandTimeout > -1)
            {
                mySqlDataAdapter.SelectCommand.CommandTimeout = commandTimeout;
            }

            return mySqlDataAdapter;
        }

        /// <summary>
        /// Convenience overload with no cancellation.
        /// </summary>
        public Task<int> MSSQL_QueryExecuteVoidWithConnectAsync(string queryText, object[] param, int commandTimeout = -1,
            bool getAutoIncrementId = false)
        {
            return MSSQL_QueryExecuteVoidWithConnectAsync(queryText, param, CancellationToken.None, commandTimeout, getAutoIncrementId);
        }

        /// <summary>
        /// Метод выполнения запроса через отдельное соединение
        /// </summary>
        /// <returns>количество измененных строк либо идентификатор добавленной записи</returns>
        public async Task<int> MSSQL_QueryExecuteVoidWithConnectAsync(string queryText, object[] param, CancellationToken cancelToken, int commandTimeout = -1,
            bool getAutoIncrementId = false)
        {
            // Only MySQL_Net runs asynchronously; other types run
            // MSSQL_QuerryExecuteVoidWithConnect on the thread pool. The result is the
            // affected-row count, or the new auto-increment id when requested.
            if (dbType != DatabaseTypes.MySQL_Net)
            {
                return await Task.Run(() => MSSQL_QuerryExecuteVoidWithConnect(queryText, param, commandTimeout, getAutoIncrementId))
                    .ConfigureAwait(false);
            }

            try
            {
                int commandExecutionResult = 0;

                // The id must be read on the connection that ran the insert, so this branch opens
                // one and keeps it for both statements.
                if (getAutoIncrementId)
                {
                    using (MySqlConnection connection = new MySqlConnection(csbMSSQL.ToString()))
                    {
                        connection.Open();

                        // обновляем текст запроса - заменяем '?' на '@p<номер параметра>'
                        string commandText = MSSQL_ParamParser_MySql_UpdateCommandText(queryText);
                        // создаем параметры
                        MySqlParameter[] parameters = MSSQL_ParamParser_MySql_CreateParameters(param);
                        // выполняем команду
                        await MySqlHelper.ExecuteNonQueryAsync(connection, commandText, cancelToken, parameters).ConfigureAwait(false);

                        // LAST_INSERT_ID is per connection, so reading it inside the same using
                        // block returns the value this insert produced.
                        commandExecutionResult = Convert.ToInt32(await MySqlHelper.ExecuteScalarAsync(connection, "SELECT LAST_INSERT_ID();", cancelToken).ConfigureAwait(false));
                    }
                }
                else
                {
                    // обновляем текст запроса - заменяем '?' на '@p<номер параметра>'
                    string commandText = MSSQL_ParamParser_MySql_UpdateCommandText(queryText);
                    // создаем параметры
                    MySqlParameter[] parameters = MSSQL_ParamParser_MySql_CreateParameters(param);
                    // выполняем команду
                    commandExecutionResult = await MySqlHelper.ExecuteNonQueryAsync(csbMSSQL.ToString(), commandText, cancelToken, parameters).ConfigureAwait(false);
                }

                return commandExecutionResult;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CommandExecuteException(queryText, e);
            }
        }

        /// <summary>
        /// Synchronous counterpart on a fresh connection; for SQL Server and ODBC the result is the
        /// affected-row count from ExecuteNonQuery.
        /// </summary>
        public int MSSQL_QuerryExecuteVoidWithConnect(string queryText, object[] param, int commandTimeout = -1,
            bool getAutoIncrementId = false)
        {
            // Firebird delegates to QuerryExecuteVoidWithConnect and always reports 0; errors
            // still arrive as exceptions.
            if (dbType == DatabaseTypes.Firebird)
            {
                QuerryExecuteVoidWithConnect(queryText, param);
                return 0;
            }

            // переменная в которую попадает результат выполнения
            int _result = 0;

            // Checked after the Firebird branch because Firebird instances usually have no server
            // builder.
            if (csbMSSQL == null)
                throw new MissingDatabaseNameException();

            DbConnection _conn = null;
            DbCommand _com = null;
            try
            {
                switch (dbType)
                {
                    case DatabaseTypes.MSSQL:
                        _conn = new SqlConnection(csbMSSQL.ToString());
                        _conn.Open();
                        _com = new SqlCommand(queryText, (SqlConnection)_conn);

                        if (param != null)
                        {
                            MSSQL_ParamParser_MSSQL((SqlCommand)_com, param, null);
                        }
                        break;

                    case DatabaseTypes.MySQL_Odbc:
                        _conn = new OdbcConnection(csbMSSQL.ToString());
                        _conn.Open();
                        _com = new OdbcCommand(queryText, (OdbcConnection)_conn);

                        if (param != null)
                        {
                            MSSQL_ParamParser_Odbc((OdbcCommand)_com, param, null);
                        }
                        break;
                    // MySQL_Net runs through MySqlHelper with the connection string; a timeout of
                    // 1 or more is appended as a default command timeout, so 300 gives
                    // "...;default command timeout=300", while 0 or -1 appends nothing.
                    case DatabaseTypes.MySQL_Net:

                        // обновляем текст запроса - заменяем '?' на '@p<номер параметра>'
                        string commandText = MSSQL_ParamParser_MySql_UpdateCommandText(queryText);
                        // создаем параметры
                        MySqlParameter[] parameters = MSSQL_ParamParser_MySql_CreateParameters(param);
                        // выполняем команду
                        _result = MySqlHelper.ExecuteNonQuery(csbMSSQL.ToString() + (commandTimeout < 1 ? "" : string.Format(";default command timeout={0}", commandTimeout)), 
                            commandText, 
                            parameters);

                        if (getAutoIncrementId)
                        {
                            _result = Convert.ToInt32(MySqlHelper.ExecuteScalar(csbMSSQL.ToString(), "SELECT LAST_INSERT_ID();"));
                        }

                        break;
                    default:
                        // Unknown types run nothing and report 0 rows.
                        return 0;
                }

                // _com stays null for MySQL_Net, whose statement already ran above.
                if (_com != null)
                {
                    if (commandTimeout > -1)
                    {
                        _com.CommandTimeout = commandTimeout;
                    }

                    // выполняем команду
                    _result = _com.ExecuteNonQuery();
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CommandExecuteException(queryText, e);
            }
            finally
            {
                _com?.Dispose();
                _conn?.Dispose();
            }

            return _result;
        }

        /// <summary>
        /// Метод выполнения запроса
        /// </summary>
        /// <param name="queryText">текст запроса</param>
        /// <param name="param">параметры</param>
        /// <returns>результат выполнения, 0 - удачно, -1 - ошибка</returns>
        public int QuerryExecuteVoid(string queryText, object[] param = null, int commandTimeout = -1)
        {
            // Firebird statement on the shared connection. A missing connection or a failed
            // reconnect is published and reported as -1, success returns 0, but a failing command
            // throws CommandExecuteException after rolling back the current transaction.
            if (_fCon == null)
            {
                ExceptionManager.Publish(new MissingDatabaseConnectionException());
                return -1;
            }

            // A closed connection is replaced by a new one from csb through Connect before the
            // command is built.
            if (_fCon.State == ConnectionState.Closed)
            {
                try
                {
                    _fCon.Dispose();
                    Connect();
                }
                catch (ThreadAbortException) { return -1; }
                catch (Exception e)
                {
                    ExceptionManager.Publish(e);
                    return -1;
                }
            }

            FbCommand _com = null;
            try
            {
                _com = new FbCommand(queryText, fCon);
                if (_curTransact != null)
                {
                    _com.Transaction = _curTransact;
                }

                // Values bind by position to the '?' markers, as in QuerryExecuteSellect.
                if (param != null)
                {
                    foreach (object p in param)
                    {
                        FbParameter _par = _com.CreateParameter();
                        _par.Value = p;
                        _com.Parameters.Add(_par);
                    }
                }

                if (commandTimeout > -1)
                {
                    _com.CommandTimeout = commandTimeout;
                }

                // The row count is discarded; callers only learn success or failure.
                _com.ExecuteNonQuery();

                return 0;
            }
            catch (ThreadAbortException) { return -1; }
            catch (Exception e)
            {
                // Only the current transaction is rolled back and disposed; stacked transactions
                // stay.
                if (_curTransact != null)
                {

                    _curTransact.Rollback();
                    TransactDispose();

                }
                throw new CommandExecuteException(queryText, fCon.State, "", e);
            }
            finally
            {
                _com?.Dispose();
            }
        }

        /// <summary>
        /// Метод выполнения запроса
        /// </summary>
        /// <param name="queryText">текст запроса</param>
        /// <param name="param">параметры</param>
        /// <returns>количество измененных строк либо идентификатор добавленной записи, -1 - ошибка</returns>
        public int MSSQL_QuerryExecuteVoid(string queryText, object[] param = null, int commandTimeout = -1, bool getAutoIncrementId = false)
        {
            // Convenience overload with runtime-type parameter mapping (no explicit types).
            return MSSQL_QuerryExecuteVoid(queryText, param, null, commandTimeout, getAutoIncrementId);
        }

        /// <summary>
        /// Shared-connection statement for the server types with the same reconnect rules as
        /// MSSQL_QuerryExecuteSellect. When paramTypes is given, each entry chooses the provider
        /// type of the parameter at the same index. The result is the affected-row count or, for
        /// MySQL_Net with getAutoIncrementId, the new id.
        /// </summary>
        public int MSSQL_QuerryExecuteVoid(string queryText, object[] param, List<object> paramTypes, int commandTimeout = -1, bool getAutoIncrementId = false)
        {
            // Firebird goes to QuerryExecuteVoid and gets its 0 or -1 result; paramTypes does not
            // apply there.
            if (dbType == DatabaseTypes.Firebird)
            {
                return QuerryExecuteVoid(queryText, param, commandTimeout);
            }

            // переменная в которую попадает результат выполнения
            int _result = 0;

            // Если соединения нет, пробуем сделать реконнект.
            // Для содинения типа DP_MYSQL_NET в случае его недоступности происходит ошибка. Будет происходить реконнект
            // в репитере, но метод должен вернуть ошибку
            if ((AutoReconnect && (DateTime.Now - LastAccessTime).TotalHours > 5) || _fConMSSQL == null)
            {
                MSSQL_Reconnect();
            }

            // дата последнего использования соединения
            LastAccessTime = DateTime.Now;

            if (_fConMSSQL == null)
                throw new MissingDatabaseConnectionException();

            // Unlike the select path, reconnect errors here are not wrapped and propagate as
            // raised.
            switch (_fConMSSQL.State)
            {
                case ConnectionState.Closed:
                    try
                    {
                        MSSQL_Reconnect();
                    }
                    catch (ThreadAbortException) { return -1; }
                    break;
                case ConnectionState.Broken:
                    try
                    {
                        _fConMSSQL.Close();
                        _fConMSSQL.Open();
                    }
                    catch (ThreadAbortException) { return -1; }
                    break;

            }

            DbCommand _com = null;
            try
            {
                switch (dbType)
                {
                    case DatabaseTypes.MSSQL:

                        _com = new SqlCommand(queryText, (SqlConnection)_fConMSSQL);

                        // параметры
                        if (param != null)
                            MSSQL_ParamParser_MSSQL((SqlCommand)_com, param, paramTypes);

                        break;

                    case DatabaseTypes.MySQL_Odbc:

                        _com = new OdbcCommand(queryText, (OdbcConnection)_fConMSSQL);

                        // параметры
                        if (param != null)
                            MSSQL_ParamParser_Odbc((OdbcCommand)_com, param, paramTypes);

                        break;

                    case DatabaseTypes.MySQL_Net:

                        _com = new MySqlCommand(queryText, (MySqlConnection)_fConMSSQL);

                        // параметры
                        if (param != null)
                            MSSQL_ParamParser_MySql((MySqlCommand)_com, param, paramTypes);

                        break;

                    default:
                        return -1;
                }

                // Needed so the command runs inside the pending transaction, which SqlClient
                // insists on.
                if (_curTransactMSSQL != null)
                    _com.Transaction = _curTransactMSSQL;

                if (commandTimeout > -1)
                    _com.CommandTimeout = commandTimeout;

                // Locks on the connection object around execution; only callers that lock the same
                // object are serialized by it.
                lock (_fConMSSQL)
                {
                    _result = _com.ExecuteNonQuery();
                }

                // For MySQL_Net the id comes from LAST_INSERT_ID on the shared connection; for the
                // other types the command is disposed and the affected-row count is returned as
                // is.
                if (getAutoIncrementId)
                {
                    _com.Dispose();
                    _com = null;
                    // Runs on the same session as the statement above, so the value is the id
                    // generated there.
                    if (dbType == DatabaseTypes.MySQL_Net)
                    {
                        _com = new MySqlCommand("SELECT LAST_INSERT_ID();", (MySqlConnection)_fConMSSQL);
                        _result = Convert.ToInt32(_com.ExecuteScalar());
                    }
                }

                return _result;
            }
            catch (ThreadAbortException) { return -1; }
            catch (Exception e)
            {
                throw new CommandExecuteException(queryText, _fConMSSQL.State, "", e);
            }
            finally
            {
                _com?.Dispose();
            }
        }

        // Получение данных
        public DataSet QuerryExecuteSellectWithConnect(string querry, object[] param)
        {
            // Firebird select on a connection of its own, with its own transaction; csb must be
            // set. Failures roll back that transaction and are wrapped in CommandExecuteException.
            if (csb == null)
            {
                throw new MissingDatabaseNameException();
            }

            FbConnection _conn = null;
            FbTransaction _transaction = null;
            FbCommand _com = null;
            FbDataAdapter _da = null;

            DataSet commandResult = null;

            try
            {
                _conn = new FbConnection(csb.ToString());
                _conn.Open();

                //комманда
                _com = new FbCommand(querry, _conn);

                if (param != null)
                {
                    //подстановка данных
                    foreach (object p in param)
                    {
                        FbParameter _par = _com.CreateParameter();
                        _par.Value = p;
                        _com.Parameters.Add(_par);
                    }
                }

                //транзакция
                _transaction = _conn.BeginTransaction();
                _com.Transaction = _transaction;

                _com.ExecuteNonQuery();
                _transaction.Commit();

                //адаптер
                _da = new FbDataAdapter(_com);
                commandResult = new DataSet();

                _da.Fill(commandResult);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                if (_transaction != null)
                {
                    _transaction.Rollback();
                    _transaction.Dispose();
                }

                // The shared Firebird transaction and connection are not involved, so nothing else
                // is rolled back.
                throw new CommandExecuteException(querry, e);
            }
            finally
            {
                _da?.Dispose();
                _com?.Dispose();
                _conn?.Dispose();

            }

            return commandResult;
        }

        #region Транзакции

        /// <summary>
        /// Начало транзакции для текущего соединения
        /// </summary>
        /// <returns>-1 - ошибка, 0 - ОК</returns>
        public int TransactBegin()
        {
            // -1 without a Firebird connection. An existing current transaction is pushed onto
            // transact and the new one becomes current. Begin, Begin leaves T1 on the stack and T2
            // current; the next commit finishes T2 and the commit after that pops and finishes T1.
            if (_fCon == null)
                return -1;

            try
            {
                // The pushed transaction stays open; nothing commits it until a later commit or
                // rollback pops it.
                if (_curTransact != null)
                    transact.Push(_curTransact);

                _curTransact = fCon.BeginTransaction();
                return 0;
            }
            catch (ThreadAbortException) { return -1; }
            catch (Exception e)
            {
                ExceptionManager.Publish(new TransactBeginException(e));
                return -1;
            }
        }

        /// <summary>
        /// Server counterpart of TransactBegin; errors are thrown as TransactBeginException instead
        /// of published, and -1 is returned only when there is no connection.
        /// </summary>
        public int MSSQL_TransactBegin()
        {
            if (fConMSSQL == null)
                return -1;

            try
            {
                // Pushes onto the stack recreated by MSSQL_Connect; the new transaction is started
                // on the concrete connection type matching dbType.
                if (_curTransactMSSQL != null)
                    transactMSSQL.Push(_curTransactMSSQL);

                switch (dbType)
                {
                    case DatabaseTypes.MSSQL:
                        _curTransactMSSQL = ((SqlConnection)fConMSSQL).BeginTransaction();
                        break;
                    case DatabaseTypes.MySQL_Odbc:
                        _curTransactMSSQL = ((OdbcConnection)fConMSSQL).BeginTransaction();
                        break;
                    case DatabaseTypes.MySQL_Net:
                        _curTransactMSSQL = ((MySqlConnection)fConMSSQL).BeginTransaction();
                        break;
                }

                return 0;
            }
            catch (ThreadAbortException) { return -1; }
            catch (Exception e)
            {
                throw new TransactBeginException(e);
            }
        }

        /// <summary>
        /// Фиксация транзакции
        /// Транзакции не вложенные
        /// </summary>
        public void TransactCommit()
        {
            // Finishes one transaction per call: the current one, or, when there is none or the
            // connection is closed, the top of the stack. With nothing to finish it returns.
            // Commit errors trigger a rollback and are published, not thrown.
            try
            {

                // When the connection is closed, the current reference is replaced by the popped
                // one, so that one is committed instead.
                if (_curTransact == null || _fCon.State == ConnectionState.Closed)
                {
                    if (transact.Count != 0)
                        _curTransact = transact.Pop();
                    else
                        return;
                }

                // A transaction whose Connection is null has already been completed, so Commit is
                // skipped for it.
                if (_curTransact != null && _curTransact.Connection != null)
                {
                    _curTransact.Commit();
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                // The rollback runs first and its own disposal leaves no current transaction for
                // the finally block.
                TransactRollBack();
                ExceptionManager.Publish(new TransactCommitException(e));
            }
            finally
            {
                // Always clears the current transaction, so the next call moves on to the stack.
                TransactDispose();

            }
        }

        /// <summary>
        /// Server counterpart of TransactCommit. A SqlException is rethrown as is with no rollback,
        /// other errors roll back and throw TransactCommitException, and the current transaction is
        /// always disposed.
        /// </summary>
        public void MSSQL_TransactCommit()
        {
            try
            {
                if (_curTransactMSSQL == null || _fConMSSQL.State == ConnectionState.Closed)
                {
                    if (transactMSSQL.Count != 0)
                        _curTransactMSSQL = transactMSSQL.Pop();
                    else
                        return;
                }

                if (_curTransactMSSQL != null && _curTransactMSSQL.Connection != null)
                {
                    _curTransactMSSQL.Commit();
                }
            }
            catch (ThreadAbortException) { }
            catch (SqlException e)
            {
                // SQL Server errors skip the rollback here; the finally block still disposes the
                // transaction.
                throw e;
            }
            catch (Exception e)
            {

                MSSQL_TransactRollBack();
                throw new TransactCommitException(e);
            }
            finally
            {
                MSSQL_TransactDispose();
            }
        }

        /// <summary>
        /// Откат транзакции
        /// Транзакции не вложенные
        /// </summary>
        public void TransactRollBack()
        {

            try
            {
                // Same choice as in TransactCommit: the current transaction, else the top of the
                // stack, else nothing.
                if (_curTransact == null || _fCon.State == ConnectionState.Closed)
                {
                    if (transact.Count != 0)
                        _curTransact = transact.Pop();
                    else
                        return;
                }

                // Rollback failures are published, and the finally block still clears the current
                // transaction.
                _curTransact.Rollback();
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                ExceptionManager.Publish(new TransactRollbackException(e));
            }
            finally
            {
                TransactDispose();

            }
        }



        /// <summary>
        /// Server counterpart of TransactRollBack; failures are thrown as TransactRollbackException
        /// after the current transaction is disposed in finally.
        /// </summary>
        public void MSSQL_TransactRollBack()
        {

            try
            {
                if (_curTransactMSSQL == null || _fConMSSQL.State == ConnectionState.Closed)
                {
                    if (transactMSSQL.Count != 0)
                        _curTransactMSSQL = transactMSSQL.Pop();
                    else
                        return;
                }

                _curTransactMSSQL.Rollback();
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new TransactRollbackException(e);
            }
            finally
            {
                MSSQL_TransactDispose();
            }
        }

        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        private void TransactDispose()
        {
            // Clears only the current Firebird transaction; stacked ones are untouched and are
            // picked up by the next commit or rollback.
            if (_curTransact != null)
            {
                _curTransact.Dispose();

                _curTransact = null;
            }
        }

        /// <summary>
        /// Same for the server transaction; MSSQL_Disconnect handles the stack.
        /// </summary>
        private void MSSQL_TransactDispose()
        {
            if (_curTransactMSSQL != null)
            {
                _curTransactMSSQL.Dispose();
                _curTransactMSSQL = null;
            }
        }

        #endregion

        /// <summary>
        /// Проверяет существует ли база
        /// </summary>
        /// <returns></returns>
        public bool MSSQL_ExistsDatabase(string databaseName)
        {
            // Firebird and Unknown have no server catalog to ask, so they report false.
            switch (dbType)
            {
                case DatabaseTypes.MSSQL:
                    return MSSQL_ExistsDatabase_MSSQL(databaseName);

                case DatabaseTypes.MySQL_Odbc:
                case DatabaseTypes.MySQL_Net:
                    return MSSQL_ExistsDatabase_MySQL(databaseName);
            }

            return false;
        }

        // проверяет существует ли база. при этом ходит без создания и удаления соединения
        private bool MSSQL_ExistsDatabase_MSSQL(string databaseName)
        {
            // Compares names from sys.databases with the given name exactly, case included.
            bool ret = false;

            // When no shared connection exists, a temporary one is put in place for the query and
            // closed and cleared again in finally, so the caller is not left holding a connection.
            bool wasConnected = (_fConMSSQL != null); // соединение существует

            if (!wasConnected)
            {
                if (csbMSSQL == null)
                    throw new MissingDatabaseNameException();

                _fConMSSQL = new SqlConnection(csbMSSQL.ToString());
            }

            try
            {
                // Goes through MSSQL_QuerryExecuteSellect, so the usual reconnect rules apply to
                // the temporary connection.
                ret = IsMsSqlDatabaseExist(databaseName, "select name from sys.databases");
            }
            finally
            {
                if (!wasConnected && _fConMSSQL != null)
                {
                    _fConMSSQL.Close();
                    _fConMSSQL.Dispose();
                    _fConMSSQL = null;
                }
            }

            return ret;
        }

        /// <summary>
        /// Scans the first column of the first result table; a null result means not found.
        /// </summary>
        private bool IsMsSqlDatabaseExist(string databaseName, string checkCommand)
        {
            var res = MSSQL_QuerryExecuteSellect(checkCommand, null);

            if (res != null)
            {
                foreach (DataRow row in res.Tables[0].Rows)
                {
                    // Plain string equality, so "Shop" and "shop" differ here, unlike the MySQL
                    // check.
                    if (row[0].ToString() == databaseName)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        // проверяет существует ли база mysql
        private bool MSSQL_ExistsDatabase_MySQL(string databaseName)
        {
            // MySQL counterpart reading information_schema.schemata; the temporary connection is
            // handled the same way as in the SQL Server check.
            bool ret = false;

            bool wasConnected = (_fConMSSQL != null); // соединение существует

            if (!wasConnected)
            {
                if (csbMSSQL == null)
                    throw new MissingDatabaseNameException();

                switch (dbType)
                {
                    case DatabaseTypes.MySQL_Odbc:
                        _fConMSSQL = new OdbcConnection(csbMSSQL.ToString());
                        break;

                    case DatabaseTypes.MySQL_Net:
                        _fConMSSQL = new MySqlConnection(csbMSSQL.ToString());
                        break;

                    default:
                        return false;
                }
            }

            try
            {
                // выполенение запроса
                DataSet data = MSSQL_QuerryExecuteSellect("select schema_name from information_schema.schemata", null);

                // проверяем вхождение базы данных в список баз
                if (data != null)
                {
                    foreach (DataRow row in data.Tables[0].Rows)
                    {
                        // Both sides are lower-cased, so the match ignores case.
                        if (row[0].ToString().ToLower() == databaseName.ToLower())
                        {
                            ret = true;
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (!wasConnected)
                {
                    _fConMSSQL.Close();
                    _fConMSSQL.Dispose();
                    _fConMSSQL = null;
                }
            }
            return ret;
        }


        /// <summary>
        /// Проверка существования таблицы
        /// </summary>
        /// <param name="tableName">имя таблицы</param>
        /// <returns>true - существует, иначе - не существует</returns>
        public bool ExistsTable(string tableName)
        {
            // Firebird table check against rdb$relations, excluding views (with view BLR) and
            // system relations.
            bool ret = false;

            // The temporary FbConnection made below is never opened here; QuerryExecuteSellect
            // finds it Closed, disposes it and Connect opens a fresh one from csb, which finally
            // closes and clears.
            bool wasConnected = (_fCon != null); //соединение существует

            if (!wasConnected)
            {
                if (csb == null)
                    throw new MissingDatabaseNameException();

                _fCon = new FbConnection(csb.ToString());
            }

            try
            {
                // A failed select returns null, which makes the answer false rather than an error.
                DataSet data = (DataSet)QuerryExecuteSellect(
                    "select rdb$relation_name from rdb$relations" +
                    " where rdb$view_blr is null and (rdb$system_flag is null or rdb$system_flag = 0)"
                    , null);

                // Relation names are padded CHAR values, so they are trimmed and compared
                // upper-cased.
                if (data != null)
                    foreach (DataRow row in data.Tables[0].Rows)
                        if (((string)row[0]).Trim().ToUpper() == tableName.ToUpper())
                        {
                            ret = true;
                            break;
                        }
            }
            finally
            {
                if (!wasConnected)
                {
                    _fCon.Close();
                    _fCon.Dispose();
                    _fCon = null;
                }
            }
            return ret;

        }

        /// <summary>
        /// Метод проверки существавания таблицы на MSSQL
        /// </summary>
        /// <param name="tableName">имя таблицы</param>
        /// <returns>true - таблица существует, иначе - не существует</returns>
        public bool MSSQL_ExistsTable(string tableName)
        {
            // Firebird and Unknown report false; use ExistsTable for Firebird.
            switch (dbType)
            {
                case DatabaseTypes.MSSQL:
                    return MSSQL_ExistsTable_MSSQL(tableName);

                case DatabaseTypes.MySQL_Odbc:
                case DatabaseTypes.MySQL_Net:
                    return MSSQL_ExistsTable_MySQL(tableName);
            }

            return false;
        }

        /// <summary>
        /// Asks sysobjects for the row whose id equals object_id of the name; the
        /// temporary-connection pattern is the same as in the other checks.
        /// </summary>
        public bool MSSQL_ExistsTable_MSSQL(string tableName)
        {
            bool ret = false;

            bool wasConnected = (_fConMSSQL != null); //соединение существует

            if (!wasConnected)
            {
                if (csbMSSQL == null)
                    throw new MissingDatabaseNameException();

                _fConMSSQL = new SqlConnection(csbMSSQL.ToString());
            }

            try
            {
                // object_id resolves the name, schema-qualified or not, to an object id, so the
                // parameter is the table name as given.
                DataSet data = MSSQL_QuerryExecuteSellect("select * from sysobjects" +
                        " where id = object_id(?)", new object[] { tableName });

                if (data != null)
                    foreach (DataRow row in data.Tables[0].Rows)
                        if (((string)row[0]).Trim().ToUpper() == tableName.ToUpper())
                        {
                            ret = true;
                            break;
                        }
            }
            finally
            {
                if (!wasConnected && _fConMSSQL != null)
                {
                    _fConMSSQL.Close();
                    _fConMSSQL.Dispose();
                    _fConMSSQL = null;
                }
            }
            return ret;
        }

        /// <summary>
        /// Checks information_schema.tables for SQLDataBase and the table name through a separate
        /// connection; any row means the table exists.
        /// </summary>
        public bool MSSQL_ExistsTable_MySQL(string tableName)
        {
            bool ret = false;

            bool wasConnected = _fConMSSQL != null; // соединение существует

            if (!wasConnected)
            {
                if (csbMSSQL == null)
                    throw new MissingDatabaseNameException();

                switch (dbType)
                {
                    case DatabaseTypes.MySQL_Odbc:
                        _fConMSSQL = new OdbcConnection(csbMSSQL.ToString());
                        break;

                    case DatabaseTypes.MySQL_Net:
                        _fConMSSQL = new MySqlConnection(csbMSSQL.ToString());
                        break;

                    default:
                        return false;
                }
            }

            try
            {
                // The '?' markers bind SQLDataBase and tableName in that order after the MySQL
                // parser renames them @p1 and @p2.
                DataSet data = MSSQL_QuerryExecuteSellectWithConnect($"select table_name from information_schema.tables" +
                                                                      $" where table_schema=? and table_name=?", 
                    new object[] { SQLDataBase, tableName });

                // A null result or an empty table means false.
                ret = data != null && data.Tables.Count > 0 && data.Tables[0].Rows.Count > 0 ? true : false;
            }
            catch (ThreadAbortException) { return false; }
            catch (Exception e)
            {
                // Errors are wrapped with the table name and the Database property; thread aborts
                // return false.
                throw new TableExistenceCheckingException(tableName, Database, e);
            }
            finally
            {
                if (!wasConnected && _fConMSSQL != null)
                {
                    _fConMSSQL.Close();
                    _fConMSSQL.Dispose();
                    _fConMSSQL = null;
                }
            }

            return ret;
        }

        /// <summary>
        /// True exactly when the action text below is found.
        /// </summary>
        public bool MSSQL_ExistsTrigger_MySQL(string tableName, string triggerName)
        {
            return MSSQL_GetTriggerAction_MySQL(tableName, triggerName) != null;
        }

        /// <summary>
        /// Returns the trigger's action_statement or null when no matching trigger exists. The
        /// schema filter uses the Database property, which for a server instance without a Firebird
        /// connection is SQLDataBase.
        /// </summary>
        public string MSSQL_GetTriggerAction_MySQL(string tableName, string triggerName)
        {
            string ret = null;

            bool wasConnected = _fConMSSQL != null; // соединение существует

            if (!wasConnected)
            {
                if (csbMSSQL == null)
                    throw new MissingDatabaseNameException();

                switch (dbType)
                {
                    case DatabaseTypes.MySQL_Odbc:
                        _fConMSSQL = new OdbcConnection(csbMSSQL.ToString());
                        break;

                    case DatabaseTypes.MySQL_Net:
                        _fConMSSQL = new MySqlConnection(csbMSSQL.ToString());
                        break;

                    default:
                        return null;
                }
            }

            try
            {
                // Parameters bind in order: trigger name, table, schema.
                DataSet data = MSSQL_QuerryExecuteSellect($"select action_statement from information_schema.triggers where trigger_name=? and event_object_table=? and event_object_schema=?", new object[] { triggerName, tableName, Database });

                if (data != null && data.Tables.Count > 0 && data.Tables[0].Rows.Count > 0)
                {
                    // Only the first row is used; trigger names are unique within a schema.
                    ret = (string)data.Tables[0].Rows[0]["action_statement"];
                }
            }
            finally
            {
                if (!wasConnected && _fConMSSQL != null)
                {
                    _fConMSSQL.Close();
                    _fConMSSQL.Dispose();
                    _fConMSSQL = null;
                }
            }

            return ret;
        }

        // Метод получения строки подкключения 
        private static FbConnectionStringBuilder CreateConnectionStringBuilder(string dbName, string exConnectionString = "", string firebirdClientLibraryPath = "")
        {
            // Firebird settings for an embedded server with dialect 3. The charset is UTF8 or
            // Win1251 according to the OEM check below, and pooling is off. The comma-separated
            // extras string can then override or add keys.
            FbConnectionStringBuilder csb = new FbConnectionStringBuilder
            {
                // Имя БД; the embedded engine takes the path as is, so Windows separators become
                // the host's own (a no-op on Windows).
                Database = dbName.Replace('\\', Path.DirectorySeparatorChar),

                // Имя пользователя
                UserID = "SYSDBA",

                // Пароль
                Password = "masterkey",

                // Тип сервера
                ServerType = FbServerType.Embedded,

                // Диалект
                Dialect = 3
            };

            // Клиенсткая библиотека
            {
                // The directory is combined with the file name fbembed.dll; a blank path leaves
                // the provider's default client library.
                if (!string.IsNullOrWhiteSpace(firebirdClientLibraryPath))
                {
                    csb.ClientLibrary = Path.Combine(firebirdClientLibraryPath, "fbembed.dll");
                }
            }

            // Проверка на UTF-8
            if (OEMResources.Items.IsUTF8Needed())
            {
                // UTF8 when OEMResources.Items.IsUTF8Needed() returns true, Win1251 otherwise; a
                // charset= entry in the extras overrides either choice.
                csb.Charset = "UTF8";
            }
            else
            {
                csb.Charset = "Win1251";
            }

            // Off by default; a pooling= entry in the extras can turn it back on.
            csb.Pooling = false;

            // Дополнительные параметры строки подключения
            if (!string.IsNullOrEmpty(exConnectionString))
            {
                // Entries split on ',' and then on '='; anything without exactly one '=' is
                // ignored, so values cannot contain ',' or '='. "charset=NONE,dialect=1,role=R"
                // sets Charset NONE, Dialect 1 and adds role R.
                foreach (string part in exConnectionString.Split(','))
                {
                    string[] pair = part.Split('=');
                    if (pair.Length == 2)
                    {
                        // Only the switch lower-cases the key; unknown keys are added under their
                        // original spelling.
                        switch (pair[0].ToLower())
                        {
                            case "charset":
                                csb.Charset = pair[1];
                                break;

                            case "dialect":
                                csb.Dialect = Convert.ToInt32(pair[1]);
                                break;

                            case "pooling":
                                csb.Pooling = Convert.ToBoolean(pair[1]);
                                break;

                            default:
                                // Unknown keys are passed to the builder unchecked, so typing
                                // errors only show up when connecting.
                                csb.Add(pair[0], pair[1]);
                                break;
                        }
                    }
                }
            }
            return csb;
        }

        private DbConnectionStringBuilder MSSQL_CreateConnectionStringBuilder()
        {
            // Builds the server connection string for the current type; Firebird and Unknown get
            // null, which most server methods then report as MissingDatabaseNameException.
            switch (dbType)
            {
                #region MSSQL
                case DatabaseTypes.MSSQL:

                    // The extra string is the starting point and parsing it rejects malformed
                    // text. Integrated security is forced off afterwards, so credentials always
                    // come from the explicit properties. "Data Source=a;Connect Timeout=5" with
                    // SQLServer "b" ends with server b and keeps the timeout.
                    var sqlConnBuilder = new SqlConnectionStringBuilder
                    {
                        ConnectionString = exConnectionString,
                        IntegratedSecurity = false
                    };

                    // Each explicit property overrides the base string only when not blank.
                    if (!string.IsNullOrWhiteSpace(SQLDataBase))
                        sqlConnBuilder.InitialCatalog = SQLDataBase;
                    if (!string.IsNullOrWhiteSpace(SQLServer))
                        sqlConnBuilder.DataSource = SQLServer;
                    if (!string.IsNullOrWhiteSpace(SQLUser))
                        sqlConnBuilder.UserID = SQLUser;
                    if (!string.IsNullOrWhiteSpace(SQLPass))
                        sqlConnBuilder.Password = SQLPass;

                    // Pooling is turned off regardless of the extra string, so each new connection
                    // opens its own session.
                    sqlConnBuilder.Pooling = false;

                    return sqlConnBuilder;
                #endregion

                #region MySQL
                case DatabaseTypes.MySQL_Odbc:

                    // The ODBC driver name is fixed in the builder.
                    var odbcConnBuilder = new OdbcConnectionStringBuilder
                    {
                        Driver = "MySQL ODBC 5.1 Driver"
                    };
                    // SERVER starts as localhost and SQLServer is not read on this path; a SERVER=
                    // entry in the extras replaces it.
                    odbcConnBuilder.Add("SERVER", "localhost");
                    if (SQLDataBase.Length > 0)
                        odbcConnBuilder.Add("DATABASE", SQLDataBase);
                    odbcConnBuilder.Add("UID", SQLUser);
                    odbcConnBuilder.Add("PASSWORD", SQLPass);
                    odbcConnBuilder.Add("OPTION", "3"); // не закрывать соединения по таймауту (8 часов)


                    // Extras are added last, and Add overwrites existing keys, so
                    // "SERVER=db1,PORT=3307" replaces localhost.
                    if (!string.IsNullOrEmpty(exConnectionString))
                    {
                        foreach (string part in exConnectionString.Split(','))
                        {
                            string[] pair = part.Split('=');
                            if (pair.Length == 2)
                            {
                                // Added without validation; the driver decides whether unknown
                                // keys matter.
                                odbcConnBuilder.Add(pair[0], pair[1]);
                            }
                        }
                    }

                    return odbcConnBuilder;

                #endregion
                #region MySQL_NET
                case DatabaseTypes.MySQL_Net:

                    // SERVER uses SQLServer, or localhost when it is empty.
                    var mysqlConnBuilder = new MySqlConnectionStringBuilder
                    {

                        {
                            "SERVER",
                            string.IsNullOrEmpty(SQLServer) ? "localhost" : SQLServer
                        }
                    };
                    // DATABASE only when a name is set; DatabaseMSSQL relies on its absence to
                    // report empty.
                    if (SQLDataBase.Length > 0)
                        mysqlConnBuilder.Add("DATABASE", SQLDataBase);
                    mysqlConnBuilder.Add("UID", SQLUser);
                    mysqlConnBuilder.Add("PASSWORD", SQLPass);

                    if (!string.IsNullOrWhiteSpace(exConnectionString))
                    {
                        foreach (string part in exConnectionString.Split(','))
                        {
                            string[] pair = part.Split('=');
                            if (pair.Length == 2)
                            {
                                mysqlConnBuilder.Add(pair[0], pair[1]);
                            }
                        }
                    }

                    return mysqlConnBuilder;

                #endregion
                // No server builder for Firebird or Unknown.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Rebuilds only the builder; an already open shared connection keeps its old settings
        /// until MSSQL_Reconnect, while the *WithConnect methods use the new ones at once.
        /// </summary>
        public void MSSQL_RefreshConnectionStringBuilder()
        {
            csbMSSQL = MSSQL_CreateConnectionStringBuilder();
        }

        /// <summary>
        /// Проверка и доработка структуры таблицы под новую версию
        /// </summary>
        /// <param name="tableName">имя таблицы</param>
        /// <param name="tableStructure">новая структура таблицы</param>
        public void CheckTableStructure(string tableName, string tableStructure)
        {
            #region разбор новой структуры таблицы

            // списки полей
            List<FieldDefinition> newFields = new List<FieldDefinition>();

            // разделяем
            foreach (string str in tableStructure.Split(new[] { ',' }))
            {
                // Each comma-separated piece is parsed by FieldDefinition.Create for the current
                // type; an unknown type stops the whole check with FieldTypeDefinitionException.
                FieldDefinition field = FieldDefinition.Create(str, DatabaseType);

                if (field.Type == FieldType.UNKNOWN)
                    throw new FieldTypeDefinitionException(field.Name, tableName);

                // A zero length is filled from the type through GetLengthByType so later
                // comparisons see a concrete length.
                if (field.Length == 0)
                    field.Length = field.GetLengthByType(field.Type);

                newFields.Add(field);
            }

            // убираем точки и PRIMARY_KEY заменяем на PRIMARY KEY
            tableStructure = tableStructure.Replace(".", ",").Replace("PRIMARY_KEY", "PRIMARY KEY");


            #endregion

            // структура таблицы в БД
            List<FieldDefinition> currentFields = GetTableStructure(tableName);

            // A null structure means the table is missing, so the rewritten description becomes
            // the column list of a create table under the upper-cased name.
            if (currentFields == null)
            {
                bool wasConnected = _fCon != null; //соединение существует

                try
                {
                    // проверка соединения
                    if (!wasConnected)
                    {
                        if (csb == null)
                            throw new MissingDatabaseNameException();

                        _fCon = new FbConnection(csb.ToString());
                    }

                    // таблицы такой нет - создаем
                    QuerryExecuteVoid("create table " + tableName.ToUpper() + " (" + tableStructure + ")");
                }
                finally
                {
                    if (!wasConnected && _fCon != null)
                    {
                        _fCon.Close();
                        _fCon.Dispose();
                        _fCon = null;
                    }

                }

                // Nothing is compared after a create.
                return;
            }

            // Every clause is prefixed with a comma and the first is stripped by Substring(1) when
            // the statement is built.
            string alterClauses = String.Empty;

            //проверка полей
            foreach (FieldDefinition fd in newFields)
            {
                bool needsAdd = true;

                foreach (FieldDefinition currentField in currentFields)
                {
                    // Fields that compare equal through the == operator need no change.
                    if (fd == currentField)
                    {
                        needsAdd = false;
                        break;
                    }

                    //Определение действия при расхождении по "Типу" - изменим
                    if (fd.Name.ToUpper() == currentField.Name.ToUpper())
                    {
                        // A field matched by name only gets its type changed; VARCHAR also carries
                        // its length. NAME at VARCHAR(40) against an existing VARCHAR(20) gives
                        // ",alter NAME type VARCHAR(40)".
                        alterClauses += "," + "alter " + fd.Name.ToUpper() + " type " + fd.Type.ToString() +
                                  ((fd.Type == FieldType.VARCHAR) ? "(" + fd.Length + ")" : "");
                        needsAdd = false;
                        break;
                    }
                }

                // Fields with no same-named column fall through to an add clause.
                if (!needsAdd) continue;

                //поле не найдено - добавляем
                alterClauses += "," + "add " + fd.Name.ToUpper() + " " + fd.Type.ToString() +
                          ((fd.Type == FieldType.VARCHAR) ? "(" + fd.Length + ")" : "");
            }

            //поля которые лишние - удаляем

            foreach (FieldDefinition currentField in currentFields)
            {
                //проверка на определение типа - если неизвестно -  ошибка
                if (currentField.Type == FieldType.UNKNOWN)
                    throw new FieldTypeVerificationException(currentField.TypeName, tableName);

                // Contains uses FieldDefinition's equality; the loop stops after the first field
                // not in the new list, so each call queues at most one drop.
                if (!newFields.Contains(currentField))
                {
                    alterClauses += ",drop " + currentField.Name;
                    break;
                }
            }


            //формируем запрос на изменение
            if (alterClauses != String.Empty)
            {
                // Clauses are sent as one alter table statement; ",add AGE INTEGER,drop OLD"
                // becomes "alter table T add AGE INTEGER,drop OLD".
                bool wasConnected = _fCon != null; // соединение существует

                try
                {

                    //проверка соединения
                    if (!wasConnected)
                    {
                        if (csb == null)
                            throw new MissingDatabaseNameException();

                        _fCon = new FbConnection(csb.ToString());
                    }

                    // Runs through QuerryExecuteVoid, so the shared transaction, if any, covers
                    // it; errors are wrapped in TableStructureModifyException.
                    QuerryExecuteVoid("alter table " + tableName.ToUpper() + " " + alterClauses.Substring(1));
                }
                catch (Exception e)
                {
                    throw new TableStructureModifyException(tableName, e);
                }
                finally
                {
                    if (!wasConnected && _fCon != null)
                    {
                        _fCon.Close();
                        _fCon.Dispose();
                        _fCon = null;
                    }

                }

                return;
            }

        }

        /// <summary>
        /// Brings a server table in line with a description, or, with isReadOnly, only reports what
        /// would change. The text before '/' lists fields and the text after it lists table
        /// options. "…/ENGINE=InnoDB" sets createParameters to ENGINE=InnoDB, replacing the
        /// argument.
        /// </summary>
        public void MSSQL_CheckTableStructure(string tableName, string tableStructure, string createParameters = "", bool isReadOnly = false)
        {
            #region разбор новой структуры таблицы

            // может учесть параметры создания
            string[] structureParts = tableStructure.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            // Options given after '/' take precedence over the createParameters argument.
            if (structureParts.Length > 1)
                createParameters = structureParts[1];

            // Only the field part is parsed and used as a column list below.
            tableStructure = structureParts[0];

            // список полей
            // списки полей, в которых типов полей в полном виде (INT(11) и подобных)
            var newFields = ParseTableStructure(tableName, tableStructure);

            // убираем точки и PRIMARY_KEY заменяем на PRIMARY KEY
            tableStructure = tableStructure.Replace(".", ",").Replace("PRIMARY_KEY", "PRIMARY KEY");

            #endregion

            // структура таблицы в БД
            List<FieldDefinition> currentFields = MSSQL_GetTableStructure(tableName);

            // A missing table is an error in read-only mode and is created otherwise, with the
            // options appended.
            if (currentFields == null)
            {
                if (isReadOnly)
                    throw new TableNotFoundException(tableName);

                // таблица не существует - создаём
                MSSQL_CreateTable(tableName, tableStructure, createParameters);

                return;
            }

            // Add clauses are separated by ';' so the MySQL path can split them into one add per
            // field.
            string addClauses = String.Empty; // список полей, которые необходимо добавить в таблицу
            string dropClauses = String.Empty; // список полей, которые необходимо удалить из таблицы
            string createParams = String.Empty; // список глобальных параметров таблицы
            List<string> columnsTypes = new List<string>(); // список полей, структуру которых необходимо изменить


            //проверка полей
            foreach (FieldDefinition fd in newFields)
            {
                // Contains uses FieldDefinition's equality; a field it does not find in the
                // current list gets an add clause.
                if (!currentFields.Contains(fd))
                {
                    // The clause carries the full type plus key, BINARY and AUTO_INCREMENT as the
                    // definition asks: AGE as INT(11) with no key gives "; AGE INT(11)".
                    addClauses += "; " + fd.Name + " " + fd.ColumnIntegralType + (!string.IsNullOrWhiteSpace(fd.Key) ? " " + fd.Key : "") + (fd.CaseSensitive ? " BINARY" : "") + (fd.IsAutoincrement ? " AUTO_INCREMENT" : "");
                    continue;
                }

                //Определение действия при расхождении по "Типу" - изменим
                foreach (var currentField in currentFields)
                {
                    if (currentField.Name.ToUpper() == fd.Name.ToUpper())
                    {
                        // A differing full type or case-sensitivity queues a modify entry with the
                        // new type.
                        if (currentField.ColumnIntegralType != fd.ColumnIntegralType || currentField.CaseSensitive != fd.CaseSensitive)
                            columnsTypes.Add(fd.Name + " " + fd.ColumnIntegralType + (fd.CaseSensitive ? " BINARY " : ""));

                        // проверка ключа
                        if (currentField.Key != fd.Key && !string.IsNullOrWhiteSpace(fd.Key))
                        {
                            // структура ключа может насчитывать несколько полей
                            // пример: KEY (FIELD1), KEY (FIELD2,FIELD3)

                            string key = fd.Key;

                            // Only PRIMARY KEY and UNIQUE keys are added as constraints; CODE
                            // marked UNIQUE gives ";UNIQUE (CODE)", and other key kinds are not
                            // added here.
                            if (key == "PRIMARY KEY" || key == "UNIQUE")
                                addClauses += ";" + fd.Key + " (" + fd.Name + ")";
                        }
                        break;
                    }
                }
            }

            //поля которые лишние - удаляем
            foreach (FieldDefinition currentField in currentFields)
            {
                // проверка на определение типа - если неизвестно -  ошибка
                if (currentField.Type == FieldType.UNKNOWN)
                    throw new FieldTypeVerificationException(currentField.TypeName, tableName);

                // Current columns absent from the new list are queued as ", column NAME"; a column
                // of unknown type stops the check first.
                if (!newFields.Contains(currentField))
                {
                    dropClauses += ", column " + currentField.Name;
                }
            }

            // проверка глобальных параметров таблицы
            if (!string.IsNullOrWhiteSpace(createParameters))
            {
                // проверяем параметры кодировки и движка
                if (dbType == DatabaseTypes.MySQL_Net || dbType == DatabaseTypes.MySQL_Odbc)
                {
                    // Options are comma-separated name=value pairs; only ENGINE and CHARACTER SET
                    // are compared, and other names are ignored.
                    foreach (string part in createParameters.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] pair = part.Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                        if (pair.Length == 2)
                        {
                            string paramName = pair[0].Trim();
                            string paramValue = pair[1].Trim();

                            string curParamValue = null;

                            // The current engine or charset is read from the catalog; those
                            // readers throw when the table has no row there.
                            if (paramName.Equals("ENGINE", StringComparison.OrdinalIgnoreCase))
                            {
                                curParamValue = MSSQL_GetTableEngine_MySQL(tableName);
                            }
                            else if (paramName.Equals("CHARACTER SET", StringComparison.OrdinalIgnoreCase))
                            {
                                curParamValue = MSSQL_GetTableCharset_MySQL(tableName);
                            }

                            if (curParamValue != null)
                            {
                                if (!paramValue.Equals(curParamValue, StringComparison.OrdinalIgnoreCase))
                                {
                                    // Differences only: desired ENGINE=InnoDB against current
                                    // MyISAM queues ", ENGINE = InnoDB", later run as "alter table
                                    // T  ENGINE = InnoDB".
                                    createParams += string.Format(", {0} = {1}", paramName, paramValue);
                                }
                            }
                        }
                    }
                }
            }

            // Nothing runs when all four lists are empty.
            if (addClauses != String.Empty || dropClauses != String.Empty || columnsTypes.Count > 0 || createParams != string.Empty)
            {
                if (isReadOnly)
                {
                    // Read-only mode lists every needed change in one CheckTableStructureException
                    // and alters nothing; this exception is raised before the try and is not
                    // wrapped.
                    string readOnlyErrorString = "";

                    if (!string.IsNullOrWhiteSpace(addClauses))
                    {
                        readOnlyErrorString += Environment.NewLine + string.Format(ErrorMessages.NeedAdd, addClauses.Substring(1).Replace(";", ",")) + ";";
                    }
                    if (!string.IsNullOrWhiteSpace(dropClauses))
                    {
                        readOnlyErrorString += Environment.NewLine + string.Format(ErrorMessages.NeedRemove, dropClauses.Substring(1)) + ";";
                    }

                    if (!string.IsNullOrWhiteSpace(createParams))
                    {
                        readOnlyErrorString += Environment.NewLine + string.Format(ErrorMessages.NeedChange, createParams.Substring(1)) + ";";
                    }

                    if (columnsTypes.Count > 0)
                    {
                        readOnlyErrorString += Environment.NewLine + string.Format(ErrorMessages.NeedChange, String.Join(", ", columnsTypes)) + ".";
                    }

                    throw new CheckTableStructureException(tableName, readOnlyErrorString);
                }

                // A temporary connection is opened explicitly here when none exists, so the
                // transaction below has one to start on.
                bool wasConnected = _fConMSSQL != null;
                try
                {
                    if (!wasConnected)
                    {
                        if (csbMSSQL == null)
                            throw new MissingDatabaseNameException();

                        switch (dbType)
                        {
                            case DatabaseTypes.MSSQL:
                                _fConMSSQL = new SqlConnection(csbMSSQL.ToString());
                                break;

                            case DatabaseTypes.MySQL_Odbc:
                                _fConMSSQL = new OdbcConnection(csbMSSQL.ToString());
                                break;

                            case DatabaseTypes.MySQL_Net:
                                _fConMSSQL = new MySqlConnection(csbMSSQL.ToString());
                                break;

                            default:
                                return;
                        }

                        // Opened before MSSQL_TransactBegin, which returns -1 without a
                        // connection.
                        _fConMSSQL.Open();
                    }

                    // All changes run in one transaction; MySQL commits ALTER TABLE implicitly, so
                    // there the rollback below cannot undo statements that already ran.
                    MSSQL_TransactBegin();
                    try
                    {
                        if (addClauses != String.Empty)
                        {
                            switch (dbType)
                            {
                                case DatabaseTypes.MSSQL:
                                    MSSQL_QuerryExecuteVoid("alter table " + tableName.ToUpper() + " add " + addClauses.Substring(1));
                                    break;
                                case DatabaseTypes.MySQL_Odbc:
                                case DatabaseTypes.MySQL_Net:
                                    // Each queued field becomes its own add: "; AGE INT(11); CODE
                                    // CHAR(5)" yields "alter table T add  AGE INT(11),add  CODE
                                    // CHAR(5)".
                                    string cmd = "";

                                    // для MySQL каждое поле добавляется отдельной конструкцией add
                                    // запрос выполняется с таймаутом 300 секунд
                                    foreach (var clause in addClauses.Substring(1).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                                    {
                                        cmd += ",add " + clause;
                                    }

                                    MSSQL_QuerryExecuteVoid("alter table " + tableName + " " + cmd.Substring(1), commandTimeout: 300);
                                    break;
                                default:
                                    return;
                            }
                        }

                        if (dropClauses != String.Empty)
                        {
                            switch (dbType)
                            {
                                case DatabaseTypes.MSSQL:
                                    MSSQL_QuerryExecuteVoid("alter table " + tableName.ToUpper() + " drop " + dropClauses.Substring(1));
                                    break;
                                case DatabaseTypes.MySQL_Odbc:
                                case DatabaseTypes.MySQL_Net:
                                    // ", column A, column B" becomes "alter table T drop  column
                                    // A,drop  column B".
                                    string cmd = "";

                                    // для MySQL каждое поле удаляется отдельной конструкцией drop
                                    foreach (var clause in dropClauses.Substring(1).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                                    {
                                        cmd += ",drop " + clause;
                                    }

                                    MSSQL_QuerryExecuteVoid("alter table " + tableName + " " + cmd.Substring(1));
                                    break;
                                default:
                                    return;
                            }
                        }

                        // Type changes run one statement per column, alter column on SQL Server
                        // and modify column on MySQL.
                        foreach (var column in columnsTypes)
                        {
                            switch (dbType)
                            {
                                case DatabaseTypes.MSSQL:
                                    MSSQL_QuerryExecuteVoid("alter table " + tableName.ToUpper() + " alter column " + column);
                                    break;

                                case DatabaseTypes.MySQL_Odbc:
                                case DatabaseTypes.MySQL_Net:
                                    MSSQL_QuerryExecuteVoid("alter table " + tableName + " modify column " + column);
                                    break;
                            }
                        }

                        // Table options are only applied on MySQL, matching the check above.
                        if (createParams != String.Empty)
                        {
                            switch (dbType)
                            {
                                case DatabaseTypes.MySQL_Odbc:
                                case DatabaseTypes.MySQL_Net:
                                    MSSQL_QuerryExecuteVoid("alter table " + tableName + " " + createParams.Substring(1));
                                    break;
                            }
                        }

                        // Commit comes after every statement succeeded; any failure goes to the
                        // rollback below.
                        MSSQL_TransactCommit();
                    }
                    catch
                    {
                        // The original error is rethrown and then wrapped by the outer catch.
                        MSSQL_TransactRollBack();
                        throw;
                    }

                    // Logged only after a successful commit, with the clause lists cleaned of
                    // separators.
                    if (log.IsInfoEnabled)
                    {
                        if (!string.IsNullOrWhiteSpace(addClauses))
                            log.InfoFormat(LogMessages.Log_AddTableFields, tableName, Database, addClauses.Substring(1).Replace(";", ",").Trim());
                        if (!string.IsNullOrWhiteSpace(dropClauses))
                            log.InfoFormat(LogMessages.Log_DropTableFields, tableName, Database, dropClauses.Substring(1).Replace("column ", "").Trim());
                        if (columnsTypes.Count > 0)
                            log.InfoFormat(LogMessages.Log_AlterTableFields, tableName, Database, String.Join(",", columnsTypes));
                    }
                }
                catch (Exception e)
                {
                    // Errors from the connection, the transaction or any statement end up in
                    // TableStructureModifyException.
                    throw new TableStructureModifyException(tableName, e);
                }
                finally
                {
                    if (!wasConnected && _fConMSSQL != null)
                    {
                        _fConMSSQL.Close();
                        _fConMSSQL.Dispose();
                        _fConMSSQL = null;
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Splits on ',' and drops empty pieces, then parses each with FieldDefinition.Create for
        /// the current type; unlike the Firebird check, missing lengths are not filled in.
        /// </summary>
        public List<FieldDefinition> ParseTableStructure(string tableName, string tableStructure)
        {
            List<FieldDefinition> fields = new List<FieldDefinition>();

            // формат FD(name.smallint(1).NN,type.smallint(2).....NULL)
            // разделяем
            foreach (string str in tableStructure.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // An unknown type aborts with the field and table names.
                FieldDefinition fd = FieldDefinition.Create(str, DatabaseType);

                if (fd.Type == FieldType.UNKNOWN)
                {
                    throw new FieldTypeDefinitionException(fd.Name, tableName);
                }

                fields.Add(fd);
            }

            return fields;
        }

        /// <summary>
        /// Only the two MySQL types can back up; NotImplementedException passes through as is, and
        /// other failures become BackupException with the database and connection text.
        /// </summary>
        public void MSSQL_PerformBackup(string fileName, List<string> tablesList = null)
        {
            try
            {
                switch (dbType)
                {
                    case DatabaseTypes.MySQL_Net:
                    case DatabaseTypes.MySQL_Odbc:

                        MSSQL_PerformBackup_MySQL(fileName, tablesList);
                        break;

                    default:
                        // The message names the unsupported type.
                        throw new NotImplementedException(string.Format(ErrorMessages.BackupNotImplementedException, dbType));
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (NotImplementedException)
            {
                throw;
            }
            catch (Exception e)
            {
                // DatabaseMSSQL is read at failure time and may be the server name on SQL Server
                // setups.
                throw new BackupException(DatabaseMSSQL, fileName, csbMSSQL?.ToString() ?? "", e);
            }
        }

        /// <summary>
        /// Выполняет бэкап базы данных
        /// </summary>
        /// <param name="fileFullName">Директория, куда сохранять бэкап вместе с именем файла</param>
        private void MSSQL_PerformBackup_MySQL(string fileFullName, List<string> tablesList = null)
        {
            // The dump needs a schema name, so a blank SQLDataBase fails before anything runs.
            if (string.IsNullOrWhiteSpace(SQLDataBase))
            {
                throw new MissingDatabaseNameException();
            }

            // A null path (no running server process found) also fails this File.Exists check.
            string dumpPath = GetMySqlDumpPath();
            if (!File.Exists(dumpPath))
            {
                throw new UnableToFindMySQLException();
            }

            // Every value is quoted so spaces, quotes and backslashes reach the dump tool intact.
            ProcessStartInfo args = new ProcessStartInfo(dumpPath, string.Format(mySqlDumpArgsTemplate,
                QuoteProcessArgument(SQLUser),
                QuoteProcessArgument(SQLPass),
                QuoteProcessArgument(SQLServer),
                QuoteProcessArgument(fileFullName),
                QuoteProcessArgument(SQLDataBase)))
            {
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = false
            };

            // Blocks until the dump process ends; its exit code is not examined here.
            Process.Start(args).WaitForExit();
        }

        // Экранирование значения для командной строки процесса
        private static string QuoteProcessArgument(string value)
        {
            // Quotes a value for a Windows command line: backslashes stay literal unless they
            // precede a quote, where they are doubled and the quote escaped. a\"b becomes
            // "a\\\"b", C:\dir\ becomes "C:\dir\\", and empty becomes "".
            if (string.IsNullOrEmpty(value))
                return "\"\"";

            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;

            foreach (char c in value)
            {
                // Backslashes are counted rather than written until the next character shows
                // whether they need doubling.
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                // Before a quote, n backslashes become 2n+1 so the quote stays a literal.
                if (c == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                    sb.Append('"');
                }
                else
                {
                    sb.Append('\\', backslashes);
                    sb.Append(c);
                }

                backslashes = 0;
            }

            // Trailing backslashes are doubled so the closing quote is not escaped.
            sb.Append('\\', backslashes * 2);
            sb.Append('"');

            return sb.ToString();
        }

        #region Backup


        /// <summary>
        /// Cached dump path; stays null until a running server process is found.
        /// </summary>
        private string mySqlDumpPath;

        /// <summary>
        /// Finds the first running mysqld.exe through WMI and places mysqldump.exe next to it. The
        /// path is cached once found; while no process is found it returns null and searches again
        /// on the next call.
        /// </summary>
        private string GetMySqlDumpPath()
        {
            if (string.IsNullOrWhiteSpace(mySqlDumpPath))
            {
                using (ManagementObjectSearcher mos =
                    new ManagementObjectSearcher("SELECT ExecutablePath FROM Win32_Process where Name='mysqld.exe'"))
                using (ManagementObjectCollection moc = mos.Get())
                {
                    // Only the first process is used when several run.
                    ManagementObject mysqldProcess = moc.Cast<ManagementObject>().FirstOrDefault();

                    // The dump tool is expected in the same directory as the server executable.
                    if (mysqldProcess != null)
                        mySqlDumpPath = Path.Combine(
                            Directory.GetParent(mysqldProcess["ExecutablePath"].ToString()).FullName,
                            "mysqldump.exe");
                }
            }
            return mySqlDumpPath;
        }

        #endregion

        /// <summary>
        /// Metod sozdaniya tablci na MSSQL
        /// </summary>
        /// <param name="tableName">name tablci</param>
        /// <param name="tableStructure">struktura</param>
        public void MSSQL_CreateTable(string tableName, string tableStructure, string createParameters = null)
        {
            // Creates a server table as "create table NAME (structure) options", using a temporary
            // connection when none exists and clearing it afterwards. A null createParameters adds
            // nothing, since string concatenation treats null as empty.
            bool wasConnected = (_fConMSSQL != null);//соединение существует

            try
            {
                // проверка соединения
                if (!wasConnected)
                {
                    if (csbMSSQL == null)
                        throw new MissingDatabaseNameException();

                    switch (dbType)
                    {
                        case DatabaseTypes.MSSQL:
                            _fConMSSQL = new SqlConnection(csbMSSQL.ToString());
                            break;

                        case DatabaseTypes.MySQL_Odbc:
                            _fConMSSQL = new OdbcConnection(csbMSSQL.ToString());
                            break;

                        case DatabaseTypes.MySQL_Net:
                            _fConMSSQL = new MySqlConnection(csbMSSQL.ToString());
                            break;

                        default:
                            return;
                    }

                }

                // create a table
                MSSQL_QuerryExecuteVoid("create table " + tableName + " (" + tableStructure + ") " + createParameters);

                if (log.IsInfoEnabled)
                    log.Info(string.Format(
                        LogMessages.Log_CreateTable,
                        Database,
                        tableName));
            }
            finally
            {
                if (!wasConnected && _fConMSSQL != null)
                {
                    _fConMSSQL.Close();
                    _fConMSSQL.Dispose();
                    _fConMSSQL = null;
                }
            }
        }


        /// <summary>
        /// Метод получения структуры таблицы
        /// </summary>
        /// <param name="tableName">имя таблицы</param>
        /// <returns>возвращает список полей со структурой</returns>
        public List<FieldDefinition> GetTableStructure(string tableName)
        {
            // Firebird field list in column order, or null when the table does not exist or the
            // query failed.
            List<FieldDefinition> ret = null;

            // ExistsTable runs first and may open and close its own temporary connection.
            if (ExistsTable(tableName))
            {
                //проверка на открытую транзакцию - если проверка не идет на beginTransaction,
                //запрос выдаст пустой набор данных при открытой 
                bool wasConnected = _fCon != null; //соединение существует

                //запрос
                string sql = "select r.rdb$field_name as FieldName, t.rdb$type_name as FieldType, f.rdb$field_length as FieldLength from rdb$relation_fields r, rdb$types t, rdb$fields f where r.rdb$relation_name=? and f.rdb$field_name=r.rdb$field_source and t.rdb$field_name='RDB$FIELD_TYPE' and f.rdb$field_type=t.rdb$type order by r.rdb$field_position";
                {
                    try
                    {
                        //проверка соединения
                        if (!wasConnected)
                        {
                            if (csb == null)
                                throw new MissingDatabaseNameException();

                            _fCon = new FbConnection(csb.ToString());
                        }

                        // The relation name is matched upper-cased because unquoted Firebird names
                        // are stored that way.
                        DataSet data = (DataSet)QuerryExecuteSellect(sql, new object[] { tableName.ToUpper() });

                        if (data != null)
                        {
                            //формирования списка полей
                            ret = new List<FieldDefinition>();

                            //тип поля - INTEGER - 8, SHORT - 7, INT64 - 16, VARCHAR - 37, CHAR - 14, BLOB - 261, NULL - 0
                            foreach (DataRow row in data.Tables[0].Rows)
                            {
                                // Each row carries FieldName, FieldType (the type name from
                                // rdb$types) and FieldLength for FieldDefinition.Create.
                                ret.Add(FieldDefinition.Create(row, DatabaseType));
                            }

                        }

                    }
                    finally
                    {
                        if (!wasConnected && _fCon != null)
                        {
                            _fCon.Close();
                            _fCon.Dispose();
                            _fCon = null;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Метод получения полей таблицы
        /// </summary>
        /// <param name="tableName">name tablci</param>
        /// <returns></returns>
        public List<FieldDefinition> MSSQL_GetTableStructure(string tableName)
        {
            // Server field list, or null when the table is missing or the type is not a server
            // type.
            List<FieldDefinition> ret = null;

            DataSet data = null;


            // The existence check uses the same dispatch as below.
            if (MSSQL_ExistsTable(tableName))
            {
                switch (dbType)
                {
                    case DatabaseTypes.MSSQL:

                        data = MSSQL_GetTableStructure_MSSQL(tableName);

                        break;

                    case DatabaseTypes.MySQL_Odbc:
                    case DatabaseTypes.MySQL_Net:

                        data = MSSQL_GetTableStructure_MySQL(tableName);

                        break;
                }
            }

            if (data != null)
            {
                //формирования списка полей
                ret = new List<FieldDefinition>();

                foreach (DataRow row in data.Tables[0].Rows)
                {
                    // Rows become FieldDefinition objects through the row constructor, with
                    // columns aliased by the type-specific queries.
                    ret.Add(new FieldDefinition(row));
                }
            }

            return ret;
        }

        /// <summary>
        /// SQL Server columns from INFORMATION_SCHEMA, filtered by table and by SQLDataBase as
        /// catalog; temporary-connection handling as in the other helpers.
        /// </summary>
        private DataSet MSSQL_GetTableStructure_MSSQL(string tableName)
        {
            bool wasConnected = _fConMSSQL != null;

            try
            {
                if (!wasConnected)
                {
                    if (csbMSSQL == null)
                        throw new MissingDatabaseNameException();

                    _fConMSSQL = new SqlConnection(csbMSSQL.ToString());
                }

                // Aliases give FieldName, FieldType and FieldLength, the same names as the
                // Firebird query.
                string sql = "select COLUMN_NAME as FieldName, DATA_TYPE as FieldType, CHARACTER_MAXIMUM_LENGTH as FieldLength"
                             + " from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME = ? and TABLE_CATALOG = ? order by ORDINAL_POSITION asc";

                return MSSQL_QuerryExecuteSellect(sql, new object[] { tableName, SQLDataBase });
            }
            finally
            {
                if (!wasConnected && _fConMSSQL != null)
                {
                    _fConMSSQL.Close();
                    _fConMSSQL.Dispose();
                    _fConMSSQL = null;
                }
            }
        }
        /// <summary>
        /// MySQL columns filtered by table and by SQLDataBase as schema, with extra columns for the
        /// MySQL comparisons.
        /// </summary>
        private DataSet MSSQL_GetTableStructure_MySQL(string tableName)
        {
            bool wasConnected = _fConMSSQL != null;

            try
            {
                if (!wasConnected)
                {
                    if (csbMSSQL == null)
                        throw new MissingDatabaseNameException();

                    switch (dbType)
                    {
                        case DatabaseTypes.MySQL_Odbc:
                            _fConMSSQL = new OdbcConnection(csbMSSQL.ToString());
                            break;

                        case DatabaseTypes.MySQL_Net:
                            _fConMSSQL = new MySqlConnection(csbMSSQL.ToString());
                            break;

                        default:
                            return null;
                    }
                }

                // Extra, ColumnKey, CollationName and COLUMN_TYPE carry auto-increment, key, case
                // sensitivity and the full type text used by MSSQL_CheckTableStructure.
                return MSSQL_QuerryExecuteSellect("select COLUMN_NAME as FieldName, DATA_TYPE as FieldType, CHARACTER_MAXIMUM_LENGTH as FieldLength, EXTRA as Extra, COLUMN_KEY as ColumnKey, COLLATION_NAME as CollationName, COLUMN_TYPE from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME = ? and TABLE_SCHEMA = ? order by ORDINAL_POSITION asc", new object[] { tableName, SQLDataBase });
            }
            finally
            {
                if (!wasConnected && _fConMSSQL != null)
                {
                    _fConMSSQL.Close();
                    _fConMSSQL.Dispose();
                    _fConMSSQL = null;
                }
            }
        }

        /// <summary>
        /// Returns the table's engine; a missing row raises an error wrapped in
        /// GetTableEngineException, and null is returned only for a non-MySQL type without a
        /// connection.
        /// </summary>
        private string MSSQL_GetTableEngine_MySQL(string tableName)
        {
            bool wasConnected = _fConMSSQL != null;

            try
            {
                if (!wasConnected)
                {
                    if (csbMSSQL == null)
                        throw new MissingDatabaseNameException();

                    switch (dbType)
                    {
                        case DatabaseTypes.MySQL_Odbc:
                            _fConMSSQL = new OdbcConnection(csbMSSQL.ToString());
                            break;

                        case DatabaseTypes.MySQL_Net:
                            _fConMSSQL = new MySqlConnection(csbMSSQL.ToString());
                            break;

                        default:
                            return null;
                    }
                }

                // Filtered by SQLDataBase as schema, so the table must belong to that database.
                DataSet data = MSSQL_QuerryExecuteSellect("select ENGINE from INFORMATION_SCHEMA.TABLES where TABLE_NAME=? and TABLE_SCHEMA=?", new object[] { tableName, SQLDataBase });

                if (data != null && data.Tables.Count > 0 && data.Tables[0].Rows.Count > 0)
                {
                    return data.Tables[0].Rows[0]["ENGINE"].ToString();
                }

                // An empty result is turned into an error so callers never compare against a
                // missing engine.
                throw new Exception(ErrorMessages.EmptyValue);
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new GetTableEngineException(tableName, e);
            }
            finally
            {
                if (!wasConnected && _fConMSSQL != null)
                {
                    _fConMSSQL.Close();
                    _fConMSSQL.Dispose();
                    _fConMSSQL = null;
                }
            }
        }

        /// <summary>
        /// Returns the character set of the table's default collation, wrapping errors in
        /// GetTableCharsetException.
        /// </summary>
        private string MSSQL_GetTableCharset_MySQL(string tableName)
        {
            bool wasConnected = _fConMSSQL != null;

            try
            {
                if (!wasConnected)
                {
                    if (csbMSSQL == null)
                        throw new MissingDatabaseNameException();

                    switch (dbType)
                    {
                        case DatabaseTypes.MySQL_Odbc:
                            _fConMSSQL = new OdbcConnection(csbMSSQL.ToString());
                            break;

                        case DatabaseTypes.MySQL_Net:
                            _fConMSSQL = new MySqlConnection(csbMSSQL.ToString());
                            break;

                        default:
                            return null;
                    }
                }

                // Joining on the table's collation maps it to its character set, for example
                // utf8_general_ci to utf8.
                DataSet data = MSSQL_QuerryExecuteSellect("select CCSA.character_set_name from information_schema.`TABLES` T, information_schema.`COLLATION_CHARACTER_SET_APPLICABILITY` CCSA where CCSA.collation_name = T.table_collation and TABLE_NAME=? and TABLE_SCHEMA=?", new object[] { tableName, SQLDataBase });

                if (data != null && data.Tables.Count > 0 && data.Tables[0].Rows.Count > 0)
                {
                    return data.Tables[0].Rows[0]["character_set_name"].ToString();
                }

                throw new Exception(ErrorMessages.EmptyValue);
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new GetTableCharsetException(tableName, e);
            }
            finally
            {
                if (!wasConnected && _fConMSSQL != null)
                {
                    _fConMSSQL.Close();
                    _fConMSSQL.Dispose();
                    _fConMSSQL = null;
                }
            }
        }

        #region индексы

        /// <summary>
        /// Создает индекс для заданной таблицы и полей
        /// </summary>
        /// <param name="tableName">имя таблицы</param>
        /// <param name="indexName">имя индекса</param>
        /// <param name="indexFields">список полей для индекса</param>
        public void CreateIndex(string tableName, string indexName, string indexFields)
        {
            // Firebird index creation that skips when a user-defined index of that name already
            // exists, without comparing columns. A missing table and any other failure become
            // IndexCreatingException.
            bool wasConnected = _fCon != null; // соединение существует
            try
            {
                // берем список индексов из базы, и смотрим, есть ли этот индекс
                List<string> indexesList = GetIndexes(tableName, true);
                // Names from GetIndexes are trimmed and stored upper-case, so the lookup uses the
                // upper-cased name.
                if (indexesList != null)
                {
                    if (indexesList.Contains(indexName.ToUpper()))
                        return;
                }

                // проверка соединения

                if (!wasConnected)
                {
                    if (csb == null)
                        throw new MissingDatabaseNameException();

                    // Same temporary-connection handling as the other Firebird helpers; the create
                    // statement runs through QuerryExecuteVoid.
                    _fCon = new FbConnection(csb.ToString());
                }

                // создаем индекс
                QuerryExecuteVoid(string.Format("create index {0} on {1} ({2})", indexName.ToUpper(), tableName.ToUpper(), indexFields));
                return;
            }
            catch (Exception e)
            {
                throw new IndexCreatingException(tableName, indexFields, e);
            }
            finally
            {
                if (!wasConnected && _fCon != null)
                {
                    _fCon.Close();
                    _fCon.Dispose();
                    _fCon = null;
                }
            }
        }

        /// <summary>
        /// Создает индекс для заданной таблицы и полей на MSSQL
        /// </summary>
        /// <param name="tableName">имя таблицы</param>
        /// <param name="indexName">имя индекса</param>
        /// <param name="indexFields">список полей для индекса</param>
        public void MSSQL_CreateIndex(string tableName, string indexName, string indexFields)
        {
            // Drop and re-create decisions follow the rules in the comment inside the try; the
            // create uses a 2100-second timeout.
            bool wasConnected = _fConMSSQL != null;

            try
            {
                // The index is left alone when it exists with the same columns in the same order.
                // It is dropped and re-created when the columns differ. When the column count
                // differs, it is also dropped and re-created.
                bool isDropNeeded = false;
                if (!isDropNeeded)
                {
                    // MSSQL_GetIndexes throws when the table does not exist, which ends up in
                    // IndexCreatingException.
                    DataTable currentIndexes = MSSQL_GetIndexes(tableName).Tables[0];
                    if (currentIndexes != null)
                    {
                        // Rows for this index sorted by seq_in_index give its columns in order;
                        // the name is compared upper-cased.
                        DataRow[] dataRows = currentIndexes.Select("index_name = '" + indexName.ToUpper() + "'", "seq_in_index ASC");
                        if (dataRows.Length > 0)
                        {
                            string[] indexFieldsSplit = indexFields.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            // Columns are compared position by position, case-insensitive; "A,B"
                            // against stored A then B returns without changes.
                            if (indexFieldsSplit.Length == dataRows.Length)
                            {
                                for (int i = 0; i < dataRows.Length; i++)
                                {
                                    if (indexFieldsSplit[i].ToUpper() != dataRows[i]["column_name"].ToString().ToUpper())
                                    {
                                        isDropNeeded = true;
                                        break;
                                    }
                                }

                                // Identical columns in the same order end the method with nothing
                                // executed.
                                if (!isDropNeeded) return;
                            }
                            else
                            {
                                isDropNeeded = true;
                            }
                        }
                    }
                }

                if (!wasConnected)
                {
                    if (csbMSSQL == null)
                        throw new MissingDatabaseNameException();

                    _fConMSSQL = new SqlConnection(csbMSSQL.ToString());
                }

                // The drop runs only for an existing index whose columns differ; a new name goes
                // straight to create.
                if (isDropNeeded)
                {
                    MSSQL_QuerryExecuteVoid(string.Format("drop index {0} on {1}", indexName.ToUpper(), tableName.ToUpper()));
                }

                // создаем индекс
                MSSQL_QuerryExecuteVoid(string.Format("create index {0} on {1} ({2})", indexName.ToUpper(), tableName.ToUpper(), indexFields), null, 2100);

                // The temporary connection, if any, is closed in finally.
                return;
            }
            catch (Exception e)
            {
                throw new IndexCreatingException(tableName, indexFields, e);
            }
            finally
            {
                if (!wasConnected && _fConMSSQL != null)
                {
                    _fConMSSQL.Close();
                    _fConMSSQL.Dispose();
                    _fConMSSQL = null;
                }
            }
        }

        /// <summary>
        /// Метод приведения индексов к виду на MSSQL
        /// </summary>
        /// <param name="tableName">имя таблицы</param>
        /// <param name="indexesDescriptions">набор новых индексов (имя1:поле1,поле2;имя2:поле2,поле3)</param>
        public void MSSQL_CheckTableIndexes(string tableName, string indexesDescriptions, bool isReadOnly = false, string tableStructure = "")
        {
            // Brings a table's indexes in line with a description; with isReadOnly it only reports
            // the differences. Example: desired IX_A:A;IX_B:B,C against current IX_A(A), IX_B(B),
            // IX_OLD(D) and PRIMARY leaves IX_A, drops and re-creates IX_B, drops IX_OLD and keeps
            // PRIMARY.
            List<string> indexesToDrop = new List<string>();
            Dictionary<string, string> indexesToCreate = new Dictionary<string, string>();

            // An empty description skips the comparison entirely, so existing indexes are then
            // left alone.
            string[] newIndexes = indexesDescriptions.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            if (newIndexes.Length > 0)
            {
                // The table must exist; MSSQL_GetIndexes throws otherwise.
                DataTable currentIndexes = MSSQL_GetIndexes(tableName).Tables[0];
                if (currentIndexes != null)
                {
                    List<string> excludedIndexes = new List<string>();
                    foreach (string newIndex in newIndexes)
                    {
                        string[] indexInfo = newIndex.Split(new[] { ':' });
                        string newIndexName = indexInfo[0].ToUpper();
                        excludedIndexes.Add(newIndexName);
                        string newIndexFields = indexInfo[1];

                        // Current columns of the index with that name, in index order.
                        DataRow[] dataRows = currentIndexes.Select("index_name = '" + newIndexName + "'", "seq_in_index ASC");
                        if (dataRows.Length > 0)
                        {
                            string[] indexFieldsSplit = newIndexFields.Split(',');
                            // Same column count: compare in order; a difference marks the index
                            // for drop and re-create.
                            if (indexFieldsSplit.Length == dataRows.Length)
                            {
                                for (int i = 0; i < dataRows.Length; i++)
                                {
                                    if (indexFieldsSplit[i].ToUpper() != dataRows[i]["column_name"].ToString().ToUpper())
                                    {
                                        indexesToDrop.Add(newIndexName);
                                        break;
                                    }
                                }

                                // Only changed indexes are re-created; identical ones continue
                                // without any entry.
                                if (indexesToDrop.Contains(newIndexName))
                                {
                                    indexesToCreate[newIndexName] = newIndexFields;
                                }

                                continue;
                            }
                            else if (!indexesToDrop.Contains(newIndexName))
                            {
                                indexesToDrop.Add(newIndexName);
                            }
                        }

                        // Reached for a missing index (create only) and for a count mismatch
                        // (drop, then create).
                        indexesToCreate[newIndexName] = newIndexFields;
                    }

                    // Every index not named in the description is dropped, except the ones
                    // excluded below.
                    if (excludedIndexes.Count > 0)
                    {
                        IEnumerable<string> skippedIndexes = null;

                        if (!string.IsNullOrWhiteSpace(tableStructure))
                        {
                            // MySQL names the index behind a column-level UNIQUE after the column,
                            // so indexes named like UNIQUE fields in tableStructure are kept.
                            skippedIndexes = ParseTableStructure(tableName, tableStructure)
                                .Where(f => f.Key == "UNIQUE")
                                .Select(f => f.Name.ToUpper());
                        }
                        else
                        {
                            skippedIndexes = new List<string>();
                        }

                        for (int i = 0; i < currentIndexes.Rows.Count; i++)
                        {
                            string indexName = currentIndexes.Rows[i]["index_name"].ToString().ToUpper();
                            // The primary key index is never dropped, whatever the case of its
                            // name.
                            if (!excludedIndexes.Contains(indexName)
                                && !skippedIndexes.Contains(indexName)
                                && !indexesToDrop.Contains(indexName)
                                && string.Compare(indexName, "primary", true) != 0)
                            {
                                indexesToDrop.Add(indexName);
                            }
                        }
                    }
                }
            }

            // With no differences nothing runs and no connection is opened.
            if (indexesToDrop.Count > 0 || indexesToCreate.Count > 0)
            {
                if (isReadOnly)
                {
                    string readOnlyErrorString = "";

                    // An index both dropped and created is reported as changed, one only created
                    // as added.
                    if (indexesToCreate.Count > 0)
                    {
                        string changedIndexes = "";
                        string addedIndexes = "";
                        foreach (KeyValuePair<string, string> keyValuePair in indexesToCreate)
                        {
                            if (indexesToDrop.Contains(keyValuePair.Key))
                            {
                                changedIndexes += keyValuePair.Key + ",";
                            }
                            else
                            {
                                addedIndexes += keyValuePair.Key + ",";
                            }
                        }

                        if (addedIndexes.Length > 0)
                        {
                            addedIndexes = addedIndexes.Remove(addedIndexes.Length - 1);
                            readOnlyErrorString += Environment.NewLine + string.Format(ErrorMessages.NeedAdd, addedIndexes) + ";";
                        }

                        if (changedIndexes.Length > 0)
                        {
                            changedIndexes = changedIndexes.Remove(changedIndexes.Length - 1);
                            readOnlyErrorString += Environment.NewLine + string.Format(ErrorMessages.NeedChange, changedIndexes) + ";";
                        }
                    }

                    if (indexesToDrop.Count > 0)
                    {
                        string removedIndexes = "";
                        foreach (string indexToDrop in indexesToDrop)
                        {
                            removedIndexes += indexToDrop + ",";
                        }

                        removedIndexes = removedIndexes.Remove(removedIndexes.Length - 1);
                        readOnlyErrorString += Environment.NewLine + string.Format(ErrorMessages.NeedRemove, removedIndexes) + ".";
                    }

                    throw new CheckTableIndexesException(tableName, readOnlyErrorString);
                }

                // Same temporary-connection handling as MSSQL_CheckTableStructure; the connection
                // is opened before the transaction starts.
                bool wasConnected = _fConMSSQL != null;
                try
                {
                    if (!wasConnected)
                    {
                        if (csbMSSQL == null)
                            throw new MissingDatabaseNameException();

                        switch (dbType)
                        {
                            case DatabaseTypes.MSSQL:
                                _fConMSSQL = new SqlConnection(csbMSSQL.ToString());
                                break;

                            case DatabaseTypes.MySQL_Odbc:
                                _fConMSSQL = new OdbcConnection(csbMSSQL.ToString());
                                break;

                            case DatabaseTypes.MySQL_Net:
                                _fConMSSQL = new MySqlConnection(csbMSSQL.ToString());
                                break;

                            default:
                                return;
                        }

                        _fConMSSQL.Open();
                    }

                    // Drops run before creates so a changed index can be re-created under the same
                    // name.
                    MSSQL_TransactBegin();

                    string droppedIndexes = "";
                    foreach (string dropK in indexesToDrop)
                    {
                        // "drop index NAME on TABLE" is accepted by both SQL Server and MySQL.
                        MSSQL_QuerryExecuteVoid("drop index " + dropK + " on " + tableName.ToUpper());
                        droppedIndexes += "," + dropK;
                    }

                    string createdIndexes = "";
                    foreach (KeyValuePair<string, string> createK in indexesToCreate)
                    {
                        string commandText = string.Format("create index {0} on {1} ({2})", createK.Key, tableName.ToUpper(), createK.Value);

                        // Index builds get a 2100-second timeout because they can scan the whole
                        // table.
                        MSSQL_QuerryExecuteVoid(commandText, null, 2100);
                        createdIndexes += "," + createK.Key;
                    }

                    MSSQL_TransactCommit();

                    if (log.IsInfoEnabled)
                    {
                        if (!string.IsNullOrEmpty(droppedIndexes))
                        {
                            log.InfoFormat(LogMessages.Log_DropIndexes, tableName, Database, droppedIndexes.Substring(1));
                        }

                        if (!string.IsNullOrEmpty(createdIndexes))
                        {
                            log.InfoFormat(LogMessages.Log_AddIndexes, tableName, Database, createdIndexes.Substring(1));
                        }
                    }

                    return;
                }
                catch (Exception e)
                {
                    throw new TableIndexesModifyException(tableName, e);
                }
                finally
                {
                    if (!wasConnected && _fConMSSQL != null)
                    {
                        _fConMSSQL.Close();
                        _fConMSSQL.Dispose();

                        _fConMSSQL = null;
                    }
                }
            }
        }

        /// <summary>
        /// Метод получения списка индексов панели
        /// </summary>
        private List<string> GetIndexes(string tableName, bool onlyUserDefined)
        {
            // Firebird index names for a table, or null when the query failed; a missing table
            // throws TableNotFoundException.
            List<string> ret = null;

            // есть ли таблица
            if (!ExistsTable(tableName))
                throw new TableNotFoundException(tableName);

            // запрос
            bool wasConnected = _fCon != null; // соединение существует

            // With onlyUserDefined, names starting with RDB$, which the engine generates for
            // constraints, are excluded.
            string sql = string.Format("select RDB$INDEX_NAME as NAME from rdb$indices where rdb$relation_name=?{0}",
                onlyUserDefined ? " AND NOT (RDB$INDEX_NAME STARTING WITH 'RDB$')" : "");

            try
            {
                // проверка соединения
                if (!wasConnected)
                {
                    if (csb == null)
                        throw new MissingDatabaseNameException();

                    _fCon = new FbConnection(csb.ToString());
                }

                //выполнение запроса
                var data = (DataSet)QuerryExecuteSellect(sql, new object[] { tableName.ToUpper() });

                if (data != null)
                {
                    //формирования списка индексов
                    ret = new List<string>();

                    foreach (DataRow row in data.Tables[0].Rows)
                    {
                        // Index names are padded CHAR values and are trimmed before use.
                        ret.Add(((string)row["NAME"]).Trim());
                    }


                }
            }
            finally
            {

                if (!wasConnected && _fCon != null)
                {
                    _fCon.Close();
                    _fCon.Dispose();
                    _fCon = null;
                }
            }
            return ret;
        }

        /// <summary>
        /// Метод получения списка индексов панели
        /// </summary>
        private DataSet MSSQL_GetIndexes(string tableName)
        {
            // Server index rows with index_name, seq_in_index and column_name; throws when the
            // table does not exist.
            if (!MSSQL_ExistsTable(tableName))
                throw new TableNotFoundException(tableName);

            bool wasConnected = _fConMSSQL != null; // соединение существует

            string sql = null;
            object[] sqlParams = null;

            switch (dbType)
            {
                case DatabaseTypes.MSSQL:
                    // The SQL Server parser turns this into "sp_statistics @table_name = @p1".
                    sql = "sp_statistics @table_name = ?";
                    sqlParams = new object[] { tableName.ToUpper() };
                    break;
                case DatabaseTypes.MySQL_Odbc:
                case DatabaseTypes.MySQL_Net:
                    // MySQL filters by upper-cased table name and by SQLDataBase as schema.
                    sql = "SELECT index_name, seq_in_index, column_name FROM INFORMATION_SCHEMA.STATISTICS WHERE table_name=? AND table_schema=?";
                    sqlParams = new object[] { tableName.ToUpper(), SQLDataBase };
                    break;
            }

            try
            {
                if (!wasConnected)
                {
                    if (csbMSSQL == null)
                        throw new MissingDatabaseNameException();

                    _fConMSSQL = new SqlConnection(csbMSSQL.ToString());
                }

                return MSSQL_QuerryExecuteSellect(sql, sqlParams);
            }
            finally
            {
                if (!wasConnected && _fConMSSQL != null)
                {
                    _fConMSSQL.Close();
                    _fConMSSQL.Dispose();

                    _fConMSSQL = null;
                }
            }
        }
        #endregion

        ///Вставляет строку в таблицу. Если заданы генератор и поле,
        ///поле заполняется следующим значением генератора.
        ///Вставляются только поля, существующие в таблице.
        ///Вернет строку при успехе, иначе null
        ///TableName = имя таблицы для вставки данных
        ///inDataRow - вставляемая строка
        public DataRow InsertWithGenReturn(string TableName, DataRow inDataRow, string GenName, string GenColumnName)
        {
            // Inserts a row into a Firebird table and returns the same row on success, or null
            // after a published failure. Only columns that exist in the table are written.
            if (_fCon == null)
            {
                ExceptionManager.Publish(new MissingDatabaseConnectionException());
                return null;
            }

            if (_fCon.State == ConnectionState.Closed)
            {
                try
                {
                    _fCon.Dispose();
                    Connect();
                }
                catch (ThreadAbortException) { return null; }
                catch (Exception e)
                {
                    ExceptionManager.Publish(e);
                    return null;
                }
            }

            FbCommand _com = null;

            //Переменная для хранения запроса в базу - она необходима в блоке catch
            //для исключений
            string executedQuery = "";
            try
            {
                //Заполняем следующий идентификатор в БД, если есть указание на регистр и гена
                if (GenColumnName != "" || GenName != "")
                {
                    //Заполняем следующий идентификатор в БД
                    int newID =
                        Convert.ToInt32(((DataSet)QuerryExecuteSellect("select GEN_ID(" + GenName + ",1) as new_val" +
                                    " from RDB$database", null)).Tables[0].Rows[0][0]);

                    // GEN_ID(name, 1) advances the generator and returns the new value, which is
                    // written into the row before the insert.
                    inDataRow[GenColumnName] = newID;
                }

                _com = new FbCommand { Connection = fCon };

                if (_curTransact != null)
                {
                    _com.Transaction = _curTransact;
                }

                // A null structure (table unknown or query failed) lets every row column through,
                // since the filter below is skipped.
                List<FieldDefinition> currentFields = GetTableStructure(TableName);

                //формирование запроса

                string fields = "";  // поля  FIELD1, FIELD2...
                string VALUES = "";  // значения VALUES(?,?)
                bool notExist;

                foreach (DataColumn dcol in inDataRow.Table.Columns)
                {
                    //определяем есть ли такое поле в таблице
                    if (currentFields != null)
                    {
                        // Column names are compared case-insensitively against the table's fields;
                        // unmatched columns are skipped.
                        notExist = true;
                        foreach (FieldDefinition fd in currentFields)
                        {
                            if (fd.Name.ToUpper() == dcol.ColumnName.ToUpper())
                            {
                                notExist = false;
                                break;
                            }
                        }

                        if (notExist) continue;
                    }


                    // Columns TABLE has ID and NAME but row has ID, NAME, TMP give "insert into T
                    // (ID,NAME) values (?,?)", with parameters added in the same order.
                    fields = (fields.Length > 0 ? fields + "," : "") +
                             dcol.ColumnName;

                    FbParameter _par = _com.CreateParameter();
                    _par.Value = inDataRow[dcol.ColumnName];
                    _com.Parameters.Add(_par);

                    VALUES = (VALUES.Length > 0 ? VALUES + "," : "")
                        + "?";
                }

                // With no matching columns nothing is executed, and the row is still returned as
                // success.
                if (fields.Length > 0)
                {
                    executedQuery = "insert into " + TableName + "" +
                        " (" + fields + ") values (" + VALUES + ")";

                    _com.CommandText = executedQuery;
                    _com.ExecuteNonQuery();
                }
                // The returned row is the input object, now carrying any generated id.
                return inDataRow;
            }
            catch (ThreadAbortException) { return null; }
            catch (Exception e)
            {
                // Failures roll back the current transaction and are published; the method then
                // returns null.
                if (_curTransact != null)
                {
                    _curTransact.Rollback();
                    TransactDispose();
                }
                ExceptionManager.Publish(new CommandExecuteException(executedQuery, fCon.State, "", e));
            }
            finally
            {
                _com?.Dispose();
            }

            return null;
        }


        /// <summary>
        /// Returns the next value of a Firebird generator, or 0 for an empty name without querying.
        /// A failed select yields no DataSet and surfaces as GenerateIDException.
        /// </summary>
        public int GenerateID(string generatorName)
        {
            int ret = 0;

            try
            {
                // GEN_ID(name, 1) increments and returns, so every call consumes one value.
                if (generatorName != "")
                {
                    //Заполняем следующий идентификатор в БД
                    ret =
                        Convert.ToInt32(((DataSet)QuerryExecuteSellect("select GEN_ID(" + generatorName + ",1) as new_val" +
                                                             " from RDB$database", null)).Tables[0].Rows[0][0]);
                }

            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new GenerateIDException(e);
            }

            return ret;
        }

        /// Данный метод используется when необходимо выполнить обновление
        /// данных в БД - для порядка используется dataRow
        /// TableName - имя таблицы
        /// inData - структура с данными
        /// Where - условие выполнения
        /// WhereColumnsName = Поля, учавствующие в условии, их мы учитывать не должны
        public int UpdateFromRow(string TableName, DataRow inData, string Where, List<string> WhereColumnsNames)
        {
            // Updates rows of a Firebird table from a DataRow: 0 on success, even when no column
            // qualified, and -1 after a published failure.
            if (_fCon == null)
            {
                ExceptionManager.Publish(new MissingDatabaseConnectionException());
                return -1;
            }

            if (_fCon.State == ConnectionState.Closed)
            {
                try
                {
                    _fCon.Dispose();
                    Connect();
                }
                catch (ThreadAbortException) { return -1; }
                catch (Exception e)
                {
                    ExceptionManager.Publish(e);
                    return -1;
                }
            }

            FbCommand _com = null;

            //Переменная для хранения запроса в базу - она необходима в блоке catch
            //для исключений
            string executedQuery = "";


            // Where is appended as raw text, so it must carry no '?' markers; parameters exist
            // only for the set list.
            try
            {
                //формирование запроса
                string fields = ""; //поля  FIELD1, FIELD2...

                // As in InsertWithGenReturn, a null structure means every row column is
                // considered.
                List<FieldDefinition> currentFields = GetTableStructure(TableName);

                _com = new FbCommand();

                foreach (DataColumn dcol in inData.Table.Columns)
                {
                    //определяем есть ли такое поле в таблице
                    if (currentFields != null)
                    {
                        // Found columns not listed in WhereColumnsNames become "col=?" parameters
                        // in column order.
                        bool exists = false;
                        foreach (FieldDefinition fd in currentFields)
                        {
                            if (fd.Name.ToUpper() == dcol.ColumnName.ToUpper())
                            {
                                exists = true;
                                break;
                            }
                        }

                        if (!exists)
                            continue;
                    }

                    //Формируем пул обновляемого
                    if (!WhereColumnsNames.Contains(dcol.ColumnName))
                    {
                        fields = (fields.Length > 0 ? fields + "," : "") +
                                 dcol.ColumnName + "=?";
                        FbParameter _par = _com.CreateParameter();
                        _par.Value = inData[dcol];
                        _com.Parameters.Add(_par);
                    }
                }

                //если есть поля - выполняем запрос
                if (fields.Length > 0)
                {
                    // Row columns A, B and KEY with KEY in WhereColumnsNames and Where "KEY=5"
                    // give "update T set A=?,B=? where KEY=5".
                    executedQuery = "update " + TableName + "" + " set " + fields + " where " + Where;

                    _com.Connection = fCon;
                    if (_curTransact != null)
                    {
                        _com.Transaction = _curTransact;
                    }

                    _com.CommandText = executedQuery;
                    _com.ExecuteNonQuery();
                }
                // 0 also covers the case where no column qualified and nothing ran.
                return 0;
            }
            catch (ThreadAbortException) { return -1; }
            catch (Exception e)
            {
                if (_curTransact != null)
                {
                    _curTransact.Rollback();
                    TransactDispose();
                }
                ExceptionManager.Publish(new CommandExecuteException(executedQuery, fCon.State, "", e));
            }
            finally
            {
                _com?.Dispose();
            }

            return -1;

        }

        ///Данный метод надо использовать, если нам не требуется
        ///обновлять DataRow в базе, например, когда мы знаем,
        ///что вложенных структур данных в нем нет. Вернет 0 при
        ///успехе, иначе вернет -1
        ///TableName = имя таблицы для вставки данных
        ///inDataRow - вставляемая строка
        public int InsertWithoutGen(string TableName, DataRow inDataRow)
        {
            // Empty generator arguments skip the GEN_ID step; a null result from the insert
            // becomes -1.
            if (InsertWithGenReturn(TableName, inDataRow, "", "") != null)
                return 0;
            else
                return -1;
        }

        /// Parsing Command Text
        private void MSSQL_ParamParser_MSSQL(SqlCommand _com, object[] _par, List<object> _type)
        {
            // Renames the '?' markers in order and adds SQL Server parameters typed from the
            // values or from _type.
            string text = _com.CommandText;
            string replaced = text;
            Regex questionMark = new Regex(@"[?]");

            // Each pass replaces the first remaining '?' only: "a=? and b=?" becomes "a=@p1 and
            // b=?" and then "a=@p1 and b=@p2". The loop ends when a pass changes nothing, and a
            // '?' inside a string literal is renamed too.
            int i = 1;

            do
            {
                text = replaced;
                replaced = questionMark.Replace(text, "@p" + i, 1);
                i++;
            } while (text != replaced);

            _com.CommandText = text;
            i = 0;

            // Without explicit types, the runtime type of each value decides the SqlDbType; values
            // of other types go in as Variant.
            if (_type == null)
            {
                foreach (var p in _par)
                {
                    i++;

                    if (p is int)
                        _com.Parameters.Add("@p" + i, SqlDbType.Int);
                    else if (p is short)
                        _com.Parameters.Add("@p" + i, SqlDbType.SmallInt);
                    else if (p is long)
                        _com.Parameters.Add("@p" + i, SqlDbType.BigInt);
                    else if (p is DateTime)
                    {
                        _com.Parameters.Add("@p" + i, SqlDbType.DateTime);
                        // DateTime.MinValue is sent as NULL, so callers use it to mean no date.
                        if (Convert.ToDateTime(p) == DateTime.MinValue)
                        {
                            _com.Parameters["@p" + i].Value = DBNull.Value;
                            continue;
                        }
                    }
                    else if (p is byte[])
                        _com.Parameters.Add("@p" + i, SqlDbType.Image);
                    else if (p is string)
                    {
                        if (p is String)
                            _com.Parameters.Add("@p" + i, SqlDbType.VarChar);
                    }
                    else
                    {
                        _com.Parameters.Add("@p" + i, SqlDbType.Variant);
                    }

                    _com.Parameters["@p" + i].Value = p;
                }

                return;
            }

            // With explicit types, _type[j] must be a FieldType for every index below _par.Length;
            // null values become DBNull.
            for (int j = 0; j < _par.Length; j++)
            {
                i++;

                if ((FieldType)_type[j] == FieldType.INTEGER)
                    _com.Parameters.Add("@p" + i, SqlDbType.Int);
                else if ((FieldType)_type[j] == FieldType.SMALLINT)
                    _com.Parameters.Add("@p" + i, SqlDbType.SmallInt);
                else if ((FieldType)_type[j] == FieldType.BIGINT)
                    _com.Parameters.Add("@p" + i, SqlDbType.BigInt);
                else if ((FieldType)_type[j] == FieldType.DATETIME)
                {
                    _com.Parameters.Add("@p" + i, SqlDbType.DateTime);
                    if (_par[j] == null || _par[j] == DBNull.Value)
                    {
                        _com.Parameters["@p" + i].Value = DBNull.Value;
                        continue;
                    }
                }
                else if ((FieldType)_type[j] == FieldType.BLOB)
                    _com.Parameters.Add("@p" + i, SqlDbType.Image);
                else if ((FieldType)_type[j] == FieldType.VARCHAR)
                    _com.Parameters.Add("@p" + i, SqlDbType.VarChar);
                else
                    _com.Parameters.Add("@p" + i, SqlDbType.Variant);

                // Values already null are stored as DBNull so the parameter is sent as SQL NULL.
                _com.Parameters["@p" + i].Value = _par[j] ?? DBNull.Value;
            }
        }

        /// <summary>
        /// ODBC parameters are positional, so the command text keeps its '?' markers and the names
        /// p1, p2 only label parameters in order.
        /// </summary>
        private void MSSQL_ParamParser_Odbc(OdbcCommand _com, object[] _par, List<object> _type)
        {
            // i gives the next positional label; order, not name, decides which '?' receives the
            // value.
            int i = 0;

            if (_type == null)
            {
                foreach (var p in _par)
                {
                    i++;

                    // Runtime type mapping as in the SQL Server parser, with Char for strings and
                    // VarBinary as the fallback.
                    if (p is int)
                        _com.Parameters.Add("p" + i, OdbcType.Int);
                    else if (p is short)
                        _com.Parameters.Add("p" + i, OdbcType.SmallInt);
                    else if (p is DateTime)
                    {
                        _com.Parameters.Add("p" + i, OdbcType.DateTime);
                        if (Convert.ToDateTime(p) == DateTime.MinValue)
                        {
                            _com.Parameters["p" + i].Value = DBNull.Value;
                            continue;
                        }
                    }
                    else if (p is byte[])
                        _com.Parameters.Add("p" + i, OdbcType.Image);
                    else if (p is string)
                    {
                        if (p is String)
                            _com.Parameters.Add("p" + i, OdbcType.Char);
                    }
                    else
                    {
                        // Values of any other runtime type go in as VarBinary.
                        _com.Parameters.Add("p" + i, OdbcType.VarBinary);
                    }

                    _com.Parameters["p" + i].Value = p;
                }

                return;
            }

            for (int j = 0; j < _par.Length; j++)
            {
                i++;

                if ((FieldType)_type[j] == FieldType.INTEGER)
                    _com.Parameters.Add("p" + i, OdbcType.Int);
                else if ((FieldType)_type[j] == FieldType.SMALLINT)
                    _com.Parameters.Add("p" + i, OdbcType.SmallInt);
                else if ((FieldType)_type[j] == FieldType.DATETIME)
                {
                    _com.Parameters.Add("p" + i, OdbcType.DateTime);
                    if (_par[j] == null || _par[j] == DBNull.Value)
                    {
                        _com.Parameters["p" + i].Value = DBNull.Value;
                        continue;
                    }
                }
                else if ((FieldType)_type[j] == FieldType.BLOB)
                    _com.Parameters.Add("p" + i, OdbcType.Image);
                else if ((FieldType)_type[j] == FieldType.VARCHAR)
                {
                    // A VARCHAR value that is not a string adds no typed parameter here; one is
                    // then added below with its type taken from the value.
                    if (_par[j] is string)
                        _com.Parameters.Add("p" + i, OdbcType.Char);
                }

                // Types without a branch above (for example BIGINT) get a parameter inferred from
                // the value; null becomes DBNull.
                if (!_com.Parameters.Contains("p" + i))
                    _com.Parameters.AddWithValue("p" + i, _par[j] ?? DBNull.Value);
                else
                    _com.Parameters["p" + i].Value = _par[j];
            }
        }

        private void MSSQL_ParamParser_MySql(MySqlCommand _com, object[] _par, List<object> _type = null)
        {
            // обновляем текст запроса - заменяем '?' на '@p<номер параметра>'
            _com.CommandText = MSSQL_ParamParser_MySql_UpdateCommandText(_com.CommandText);
            // создаем параметры
            var param = MSSQL_ParamParser_MySql_CreateParameters(_par, _type);
            // добавляем параметры
            if (param != null && param.Length > 0)
            {
                foreach (var _p in param)
                {
                    _com.Parameters.Add(_p);
                }
            }
        }

        private string MSSQL_ParamParser_MySql_UpdateCommandText(string commandText)
        {
            string text = commandText;
            string replaced = text;

            Regex questionMark = new Regex(@"[?]");

            int i = 1;

            do
            {
                text = replaced;
                replaced = questionMark.Replace(text, "@p" + i, 1);
                i++;
            } while (text != replaced);

            return text;
        }

        private MySqlParameter[] MSSQL_ParamParser_MySql_CreateParameters(object[] _par, List<object> _type = null)
        {
            // A null array means no parameters; callers pass the null straight on to MySqlHelper.
            if (_par == null)
            {
                return null;
            }

            List<MySqlParameter> parameters = new List<MySqlParameter>();

            int i = 0;

            if (_type == null)
            {
                foreach (var p in _par)
                {
                    i++;

                    MySqlParameter parameter = new MySqlParameter { ParameterName = "@p" + i, Value = p };

                    if (p is int)
                        parameter.MySqlDbType = MySqlDbType.Int32;
                    else if (p is short)
                        parameter.MySqlDbType = MySqlDbType.Int16;
                    else if (p is decimal)
                        parameter.MySqlDbType = MySqlDbType.Decimal;
                    else if (p is double)
                    {
                        // A double is sent as text with ',' turned into '.', so a culture that
                        // prints 3,5 still sends 3.5.
                        parameter.MySqlDbType = MySqlDbType.Text;
                        parameter.Value = p.ToString().Replace(",", ".");
                    }
                    else if (p is DateTime)
                        parameter.MySqlDbType = MySqlDbType.DateTime;
                    else if (p is TimeSpan) // связан с FieldType.TIME
                        parameter.MySqlDbType = MySqlDbType.Time;
                    else if (p is byte[])
                        parameter.MySqlDbType = MySqlDbType.Blob;
                    else if (p is string)
                        parameter.MySqlDbType = MySqlDbType.VarChar;
                    else
                        parameter.MySqlDbType = MySqlDbType.Text;

                    parameters.Add(parameter);
                }
            }
            else
            {
                for (int k = 0; k < _par.Length; k++)
                {
                    i++;
                    MySqlParameter parameter = new MySqlParameter { ParameterName = "@p" + i, Value = _par[k] };

                    var type = _type[k];
                    // Entries that are not a FieldType, or FieldTypes without a case, leave the
                    // provider to infer the type from the value.
                    if (type is FieldType)
                    {
                        switch ((FieldType)type)
                        {
                            case FieldType.INTEGER: parameter.MySqlDbType = MySqlDbType.Int32; break;
                            case FieldType.SMALLINT: parameter.MySqlDbType = MySqlDbType.Int16; break;
                            case FieldType.DATETIME:
                                parameter.MySqlDbType = MySqlDbType.DateTime;
                                if (_par[k] == null || _par[k] == DBNull.Value)
                                {
                                    parameter.Value = DBNull.Value;
                                }
                                break;
                            case FieldType.BLOB: parameter.MySqlDbType = MySqlDbType.Blob; break;
                            // VARCHAR is applied only to string values; other values keep the
                            // inferred type.
                            case FieldType.VARCHAR: if (_par[k] is string) parameter.MySqlDbType = MySqlDbType.VarChar; break;
                            case FieldType.JSON: parameter.MySqlDbType = MySqlDbType.JSON; break;
                        }
                    }

                    parameters.Add(parameter);
                }
            }

            return parameters.ToArray();
        }

        #region Firebird charset

        /// <summary>
        /// Метод конверта базы данных в UTF-8
        /// </summary>
        /// <param name="DBName"></param>
        public static void ChangeDBCharsetToUTF8(string DBName)
        {
            #region выясняем имя файла старой и новой бд

            //старая база временная
            FileInfo originalFile = new FileInfo(DBName);
            // The copy is named "old" plus the file name in the same folder, so main.fdb becomes
            // oldmain.fdb before the original is deleted.
            FileInfo backupFile = new FileInfo(originalFile.DirectoryName + "\\" + "old" + originalFile.Name);
            // The original is overwritten if a previous copy exists, and deleted next so CreateDB
            // makes a new file with the current charset settings.
            originalFile.CopyTo(backupFile.FullName, true);
            originalFile.Delete();

            #endregion

            try
            {
                #region конвертирование БД

                //чтение данных со старой бд и запись данных в новую бд в utf-8
                using (DBManager old_db = new DBManager(backupFile.FullName))
                {
                    // The copy is opened through the Firebird constructor; its CreateDB call finds
                    // the file and leaves it.
                    old_db.Connect();

                    // Creates the empty target file with the charset chosen by
                    // CreateConnectionStringBuilder.
                    CreateDB(DBName);

                    using (DBManager new_db_utf = new DBManager(DBName))
                    {
                        //переносим таблицы
                        new_db_utf.Connect();
                        foreach (string tableName in old_db.GetTableList())
                        {
                            // Tables are created from the old field definitions before their rows
                            // are copied.
                            new_db_utf.CreateTableStructure(tableName, old_db.GetTableStructure(tableName));
                            DataSet tableData = (DataSet)old_db.QuerryExecuteSellect("select * from " + tableName, null);
                            if (tableData != null)
                            {
                                foreach (DataRow row in tableData.Tables[0].Rows)
                                {
                                    string fieldNames = "";
                                    string placeholders = "";

                                    DataColumnCollection columns = tableData.Tables[0].Columns;
                                    for (int i = 0; i <= columns.Count - 1; i++)
                                    {
                                        DataColumn column = columns[i];
                                        fieldNames = fieldNames + column.ColumnName + ((i < columns.Count - 1) ? ", " : "");
                                        placeholders = placeholders + "?" + ((i < columns.Count - 1) ? ", " : "");
                                    }

                                    // row.ItemArray follows the column order of the select, which
                                    // matches the field list and placeholders.
                                    new_db_utf.QuerryExecuteVoid("insert into " + tableName + " (" + fieldNames + ") values (" + placeholders + ")", row.ItemArray, -1);
                                }
                            }
                        }

                        //переносим генераторы
                        DataSet generators = (DataSet)old_db.QuerryExecuteSellect("select RDB$GENERATOR_NAME from RDB$GENERATORS where RDB$SYSTEM_FLAG = 0", null);
                        if (generators != null)
                        {
                            foreach (DataRow dr in generators.Tables[0].Rows)
                            {
                                string genName = dr["RDB$GENERATOR_NAME"].ToString().Trim();
                                // GEN_ID(name, 0) reads the current value without advancing it.
                                DataSet generatorValue = (DataSet)old_db.QuerryExecuteSellect("SELECT GEN_ID(" + genName + ", 0) FROM RDB$DATABASE", null);
                                new_db_utf.QuerryExecuteVoid("CREATE SEQUENCE " + genName + ";", null);
                                // The new sequence restarts at the old value, so the next
                                // GEN_ID(name, 1) continues from where the old database stopped.
                                new_db_utf.QuerryExecuteVoid("ALTER SEQUENCE " + genName + " RESTART WITH " + generatorValue.Tables[0].Rows[0][0].ToString().Trim() + ";", null);
                            }
                        }


                    }
                }

                #endregion
            }
            catch (Exception)
            {
                // восстанавливаем исходную базу
                backupFile.CopyTo(originalFile.FullName, true);
            }
            finally
            {
                // The copy is deleted whether or not the conversion worked; on failure the catch
                // has already restored it over the original path and the method returns normally.
                backupFile.Delete();
            }
        }

        /// <summary>
        /// Метод получения списка таблиц базы даанных
        /// </summary>
        /// <returns></returns>
        private List<string> GetTableList()
        {
            // Lists user tables of the Firebird database, excluding views and system relations;
            // names are trimmed.
            if (fCon == null)
            {
                if (csb == null)
                    throw new MissingDatabaseNameException();

                fCon = new FbConnection(csb.ToString());
            }

            List<string> tableList = new List<string>();

            try
            {
                // Runs on the shared connection, which ChangeDBCharsetToUTF8 opens before calling
                // here.
                using (FbDataReader reader = new FbCommand(
                    "\r\nselect rdb$relation_name from rdb$relations " +
                    "\r\nwhere rdb$view_blr is null and (rdb$system_flag is null or rdb$system_flag = 0)"
                    , fCon).ExecuteReader())
                {
                    while (reader.Read())
                        tableList.Add(reader[0].ToString().Trim());
                }
            }
            catch (Exception e)
            {
                // Errors are wrapped with the database path from csb.
                throw new ErrorGetTableListException(csb.Database, e);
            }

            return tableList;
        }

        /// <summary>
        /// Метод создания таблицы
        /// </summary>
        /// <param name="TableName"></param>
        /// <param name="fields"></param>
        private void CreateTableStructure(string TableName, List<FieldDefinition> fields)
        {
            // Creates a Firebird table from FieldDefinition objects as "NAME TYPE KEY" entries
            // joined by ", ", under the upper-cased table name.
            try
            {
                string columnDefinitions = "";
                //сборка полей и типов
                for (int i = 0; i <= fields.Count - 1; i++)
                {
                    FieldDefinition fdef = fields[i];
                    // The key text follows the type even when empty, which only adds a space.
                    columnDefinitions = columnDefinitions + fdef.Name + " " + fdef.ColumnIntegralType + " " +
                            fdef.Key + ((i < fields.Count - 1) ? ", " : "");
                }

                //выполнение


                QuerryExecuteVoid("create table " + TableName.ToUpper() + " (" + columnDefinitions + ")");

            }
            catch (Exception e)
            {
                throw new ErrorCreateTableException(csb.Database, TableName, e);
            }
        }

        /// <summary>
        /// Метод проверки на наличие в бд таблиц со строками варчар в кодировках отличных от UTF-8
        /// </summary>
        /// <param name="DBName"></param>
        /// <returns> возвращает <c>False</c> если ошибки нет
        /// <c>True</c> если есть</returns>
        public static bool HaveDBCarsetIsNotUTF8(string DBName)
        {
            // Opens its own connection and returns true when any user field has a character set id
            // other than the one in the filter; relations starting with RDB$ or MON$ are excluded.
            // Errors are published and the answer is then false.
            bool ret = false;
            try
            {
                using (FbConnection _con = new FbConnection(CreateConnectionStringBuilder(DBName).ToString()))
                {
                    _con.Open();
                    // The query only needs to find one such field; reading a single row answers
                    // the question.
                    using (FbDataReader reader = new FbCommand(
                        "\r\nselect f.rdb$character_set_id" +
                            "\r\nfrom" +
                            "\r\n\tRDB$RELATION_FIELDS rf inner join rdb$fields f" +
                            "\r\n\ton f.rdb$field_name = rf.rdb$field_source" +
                            "\r\nwhere" +
                            "\r\n\trf.rdb$relation_name not starting with 'RDB$'" +
                            "\r\n\tand rf.rdb$relation_name not starting with 'MON$'" +
                            "\r\n\tand f.rdb$character_set_id is not null" +
                            "\r\n\tand f.rdb$character_set_id != 4"
                        , _con).ExecuteReader())
                    {
                        // Any row means at least one field uses another character set.
                        if (reader.Read())
                            ret = true;
                        else
                            ret = false;
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(new ErrorErrorCheckingCarsetException(DBName, e));
            }
            return ret;
        }

        /// <summary>
        /// Метод проверки кодировок в БД и ее замены при необходимости
        /// </summary>
        /// <param name="DBName"></param>
        public static void CheckAndChangeDBCharsetToUTF8(string DBName)
        {
            // Converts only when the check finds a field with another character set; a failed
            // check returns false and leaves the file alone.
            if (HaveDBCarsetIsNotUTF8(DBName))
                ChangeDBCharsetToUTF8(DBName);
        }


        #endregion


        /// <summary>
        /// Base disposal runs first, then both connection families are closed; pending transactions
        /// are committed by the disconnect methods, and their errors are ignored.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                try
                {
                    // Firebird and server disconnects are tried separately so a failure in one
                    // does not skip the other.
                    Disconnect();
                }
                catch {}

                try
                {
                    MSSQL_Disconnect();
                }
                catch {}
            }
        }
    }
}
