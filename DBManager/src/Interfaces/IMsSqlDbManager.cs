/*
 * Declares the contract of a database manager: connection settings, connecting and reconnecting,
 * schema checks on databases, tables, indexes and triggers, synchronous and asynchronous query
 * execution, and two transaction styles. It extends ICheckDisposable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

using Peldatro;

using MySql.Data.MySqlClient;

namespace DBManager.Interfaces
{
    public interface IMsSqlDbManager : ICheckDisposable
    {
        bool AutoReconnect { get; set; }

        /// <summary>
        /// Unknown is 0, the default value of the DatabaseTypes enum.
        /// </summary>
        DatabaseTypes DatabaseType { get; }

        string SQLServer { get; }

        string SQLDataBase { get; set; }

        string SQLUser { get; }

        string SQLPass { get; }

        string MSSQL_GetTriggerAction_MySQL(string tableName, string triggerName);

        void MSSQL_CheckTableIndexes(string tableName, string indexesDescriptions, bool isReadOnly = false, string tableStructure = "");

        void MSSQL_CheckTableStructure(string tableName, string tableStructure, string createParameters = "", bool isReadOnly = false);

        void MSSQL_CreateDB(string dbName);

        void MSSQL_Connect();

        void MSSQL_Connect(string connectionString);

        void MSSQL_Disconnect();

        bool MSSQL_ExistsDatabase(string databaseName);

        bool MSSQL_ExistsTable(string tableName);

        DataSet MSSQL_QuerryExecuteSellect(string queryText, object[] param, int commandTimeout = -1);

        DataSet MSSQL_QuerryExecuteSellectWithConnect(string queryText, object[] param, int commandTimeout = -1);

        /// <summary>
        /// One overload leaves param optional; the other requires param and adds a paramTypes list
        /// of objects next to it.
        /// </summary>
        int MSSQL_QuerryExecuteVoid(string queryText, object[] param = null, int commandTimeout = -1, bool getAutoIncrementId = false);

        int MSSQL_QuerryExecuteVoid(string queryText, object[] param, List<Object> paramTypes, int commandTimeout = -1, bool getAutoIncrementId = false);

        /// <summary>
        /// The async members come in pairs: one overload takes a CancellationToken and the other
        /// has none.
        /// </summary>
        Task<DataSet> MSSQL_QueryExecuteSelectWithConnectAsync(string queryText, object[] param, CancellationToken cancelToken, int commandTimeout = -1);

        Task<DataSet> MSSQL_QueryExecuteSelectWithConnectAsync(string queryText, object[] param, int commandTimeout = -1);

        int MSSQL_QuerryExecuteVoidWithConnect(string queryText, object[] param, int commandTimeout = -1, bool getAutoIncrementId = false);

        Task<int> MSSQL_QueryExecuteVoidWithConnectAsync(string queryText, object[] param, CancellationToken cancelToken, int commandTimeout = -1, bool getAutoIncrementId = false);

        Task<int> MSSQL_QueryExecuteVoidWithConnectAsync(string queryText, object[] param, int commandTimeout = -1, bool getAutoIncrementId = false);

        void MSSQL_Reconnect();

        /// <summary>
        /// These three carry no transaction object in their signatures; begin returns an int, while
        /// commit and rollback take no arguments.
        /// </summary>
        int MSSQL_TransactBegin();

        void MSSQL_TransactCommit();

        void MSSQL_TransactRollBack();

        /// <summary>
        /// The MySql transaction members work as a chain: the MySqlTransaction returned here is
        /// passed to each MySqlQueryExecuteVoidWithTransactionAsync call, then to
        /// MySqlCommitTransaction or MySqlRollbackTransaction.
        /// </summary>
        Task<MySqlTransaction> MySqlBeginTransactionAsync();
        void MySqlCommitTransaction(MySqlTransaction transaction);
        /// <summary>
        /// ct defaults to default(CancellationToken), which equals CancellationToken.None, so
        /// callers may omit it.
        /// </summary>
        Task<int> MySqlQueryExecuteVoidWithTransactionAsync(MySqlTransaction transaction, string queryText,
            object[] param,
            bool getLastInsertId = false, CancellationToken ct = default);
        void MySqlRollbackTransaction(MySqlTransaction transaction);
    }
}
