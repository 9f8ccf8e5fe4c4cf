/*
 * Defines the exceptions the database manager raises when backups, commands, connections, table
 * and index checks, transactions, ID generation or charset work fail. Every public constructor
 * builds its message by reading a format string from the ErrorMessages resources and filling its
 * placeholders with the values passed in through string.Format. The overloads that take an inner
 * exception hand it to the base, so the underlying failure stays attached. Most types derive from
 * BaseApplicationException of the Exception Management Application Block, while BackupException
 * and the Error-prefixed types derive from DifferentPublishException. Every type is marked
 * Serializable and has a protected deserialization constructor that forwards to its base.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace DBManager {
    /// <summary>
    /// Error occurs in the process of backup operation.
    /// </summary>
    [Serializable()]
    public class BackupException : DifferentPublishException {
        /// <summary>
        /// The database name, file name and connection string fill placeholders {0}, {1} and {2} of
        /// the BackupException resource text in that order, so the whole connection string ends up
        /// in the message.
        /// </summary>
        public BackupException(string dbName, string fileName, string conString) : base(string.Format(ErrorMessages.BackupException, dbName, fileName, conString)) { }

        /// <summary>
        /// Builds the same message as the three-argument overload and keeps the underlying failure
        /// as InnerException.
        /// </summary>
        public BackupException(string dbName, string fileName, string conString, System.Exception inner) : base(string.Format(ErrorMessages.BackupException, dbName, fileName, conString), inner) { }

        /// <summary>
        /// The serialization runtime calls this constructor when it rebuilds the exception from a
        /// stream. The type declares no fields of its own, so the base constructors restore
        /// everything.
        /// </summary>
        protected BackupException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }

    }

    /// <summary>
    /// An error occurred while executing command.
    /// </summary>
    [Serializable()]
    public class CommandExecuteException : BaseApplicationException {
        /// <summary>
        /// The resource text for this overload gets {0} as the command text and {1} as the
        /// connection state. An empty string fills {2}, so the same resource text can be used
        /// without an extra message.
        /// </summary>
        public CommandExecuteException(string commandText, ConnectionState connectionState) : base(string.Format(ErrorMessages.CommandExecuteException, commandText, connectionState, "")) { }

        /// <summary>
        /// Used when no connection state is known: both {1} and {2} of the resource text get empty
        /// strings, so only the command text and the inner exception carry detail.
        /// </summary>
        public CommandExecuteException(string commandText, System.Exception inner) : base(string.Format(ErrorMessages.CommandExecuteException, commandText, "", ""), inner) { }

        /// <summary>
        /// The ConnectionState value is formatted into {1} by its enum name (for example Closed),
        /// and extMessage fills {2}.
        /// </summary>
        public CommandExecuteException(string commandText, ConnectionState connectionState, string extMessage, System.Exception inner) : base(string.Format(ErrorMessages.CommandExecuteException, commandText, connectionState, extMessage), inner) { }

        /// <summary>
        /// Forwards info and context unchanged, so deserialization restores only what the base type
        /// stored.
        /// </summary>
        protected CommandExecuteException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Dtabase create error.
    /// </summary>
    [Serializable()]
    public class DataBaseCreateException : BaseApplicationException {
        /// <summary>
        /// The database name is the only argument to the DataBaseCreateException format string and
        /// fills {0}.
        /// </summary>
        public DataBaseCreateException(string dbName) : base(string.Format(ErrorMessages.DataBaseCreateException, dbName)) { }

        public DataBaseCreateException(string dbName, System.Exception inner) : base(string.Format(ErrorMessages.DataBaseCreateException, dbName), inner) { }

        protected DataBaseCreateException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Database disconnection error.
    /// </summary>
    [Serializable()]
    public class DatabaseDisconnectException : BaseApplicationException {
        /// <summary>
        /// {0} receives the name of the database whose disconnection failed.
        /// </summary>
        public DatabaseDisconnectException(string dbName) : base(string.Format(ErrorMessages.DatabaseDisconnectException, dbName)) { }

        public DatabaseDisconnectException(string dbName, System.Exception inner) : base(string.Format(ErrorMessages.DatabaseDisconnectException, dbName), inner) { }

        protected DatabaseDisconnectException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Database manager instance is not specified.
    /// </summary>
    [Serializable()]
    public class DBManagerMissingException : BaseApplicationException {
        /// <summary>
        /// The resource text goes through string.Format with no arguments, so it must contain no
        /// placeholders or formatting will throw.
        /// </summary>
        public DBManagerMissingException() : base(string.Format(ErrorMessages.DBManagerMissingException)) { }

        protected DBManagerMissingException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }

    }

    /// <summary>
    /// Incorrect data type is specified in the field definition.
    /// </summary>
    [Serializable()]
    public class FieldTypeDefinitionException : BaseApplicationException {
        /// <summary>
        /// fieldType fills {0} and tableName fills {1}, in the same order as the parameters.
        /// </summary>
        public FieldTypeDefinitionException(string fieldType, string tableName) : base(string.Format(ErrorMessages.FieldTypeDefinitionException, fieldType, tableName)) { }

        public FieldTypeDefinitionException(string fieldType, string tableName, System.Exception inner) : base(string.Format(ErrorMessages.FieldTypeDefinitionException, fieldType, tableName), inner) { }

        protected FieldTypeDefinitionException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Field type in column is not equal with model field type
    /// </summary>
    [Serializable()]
    public class FieldTypeVerificationException : BaseApplicationException {
        /// <summary>
        /// Uses its own resource entry, with the type name in {0} and the table name in {1}.
        /// </summary>
        public FieldTypeVerificationException(string typeName, string tableName) : base(string.Format(ErrorMessages.FieldTypeVerificationException, typeName, tableName)) { }

        public FieldTypeVerificationException(string typeName, string tableName, System.Exception inner) : base(string.Format(ErrorMessages.FieldTypeVerificationException, typeName, tableName), inner) { }

        protected FieldTypeVerificationException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Cannot create index.
    /// </summary>
    [Serializable()]
    public class IndexCreatingException : BaseApplicationException {
        /// <summary>
        /// The parameters are swapped on the way into the format: indexFields goes to {0} and
        /// tableName to {1}. Callers therefore pass the table first, even though the message names
        /// the index fields first.
        /// </summary>
        public IndexCreatingException(string tableName, string indexFields) : base(string.Format(ErrorMessages.IndexCreatingException, indexFields, tableName)) { }

        public IndexCreatingException(string tableName, string indexFields, System.Exception inner) : base(string.Format(ErrorMessages.IndexCreatingException, indexFields, tableName), inner) { }

        protected IndexCreatingException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Cannot connect to the database.
    /// </summary>
    [Serializable()]
    public class DataBaseConnectionException : BaseApplicationException {
        /// <summary>
        /// connParams fills {1}, so whatever connection parameters the caller passes appear word
        /// for word in the message.
        /// </summary>
        public DataBaseConnectionException(string dbName, string connParams) : base(string.Format(ErrorMessages.DataBaseConnectionException, dbName, connParams)) { }

        public DataBaseConnectionException(string dbName, string connParams, System.Exception inner) : base(string.Format(ErrorMessages.DataBaseConnectionException, dbName, connParams), inner) { }

        protected DataBaseConnectionException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Database manager don’t get connection.
    /// </summary>
    [Serializable()]
    public class MissingDatabaseConnectionException : BaseApplicationException {
        /// <summary>
        /// No placeholders are filled here: the resource text is passed straight to the base
        /// without string.Format.
        /// </summary>
        public MissingDatabaseConnectionException() : base(ErrorMessages.MissingDatabaseConnectionException) { }

        public MissingDatabaseConnectionException(Exception inner) : base(ErrorMessages.MissingDatabaseConnectionException, inner) { }

        protected MissingDatabaseConnectionException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// DB name is missing.
    /// </summary>
    [Serializable()]
    public class MissingDatabaseNameException : BaseApplicationException {
        /// <summary>
        /// Like MissingDatabaseConnectionException, the message is the plain resource text with
        /// nothing formatted in.
        /// </summary>
        public MissingDatabaseNameException() : base(ErrorMessages.MissingDatabaseNameException) { }

        public MissingDatabaseNameException(Exception inner) : base(ErrorMessages.MissingDatabaseNameException, inner) { }

        protected MissingDatabaseNameException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Database manager manager creation error.
    /// </summary>
    [Serializable()]
    public class MSSQLDbManagerCreateException : BaseApplicationException {
        /// <summary>
        /// Chains to the string overload with an empty database name, so {0} of the message is left
        /// blank.
        /// </summary>
        public MSSQLDbManagerCreateException() : this("") { }

        /// <summary>
        /// The overload the parameterless one chains to; dbName fills {0}.
        /// </summary>
        public MSSQLDbManagerCreateException(string dbName) : base(string.Format(ErrorMessages.MSSQLDbManagerCreateException, dbName)) { }

        /// <summary>
        /// Chains to the two-argument overload with an empty name and keeps the inner exception.
        /// </summary>
        public MSSQLDbManagerCreateException(Exception inner) : this("", inner) { }

        public MSSQLDbManagerCreateException(string dbName, Exception inner) : base(string.Format(ErrorMessages.MSSQLDbManagerCreateException, dbName), inner) { }

        protected MSSQLDbManagerCreateException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// The provided connection parameters are not correct.
    /// </summary>
    [Serializable()]
    public class MSSQLInvalidConnectionParameters : BaseApplicationException {
        /// <summary>
        /// invalidParams fills {0}, so the caller decides which part of the parameters the message
        /// reports.
        /// </summary>
        public MSSQLInvalidConnectionParameters(string invalidParams) : base(string.Format(ErrorMessages.MSSQLInvalidConnectionParameters, invalidParams)) { }

        public MSSQLInvalidConnectionParameters(string invalidParams, Exception inner) : base(string.Format(ErrorMessages.MSSQLInvalidConnectionParameters, invalidParams), inner) { }

        protected MSSQLInvalidConnectionParameters(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Verification of table existence in database error.
    /// </summary>
    [Serializable()]
    public class TableExistenceCheckingException : BaseApplicationException {
        /// <summary>
        /// The only public overload requires an inner exception, so this type always wraps the
        /// failure raised during the check. tableName fills {0} and dbName fills {1}.
        /// </summary>
        public TableExistenceCheckingException(string tableName, string dbName, Exception inner) : base(string.Format(ErrorMessages.TableExistenceCheckingException, tableName, dbName), inner) { }

        protected TableExistenceCheckingException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Table not found in database.
    /// </summary>
    [Serializable()]
    public class TableNotFoundException : BaseApplicationException {
        /// <summary>
        /// {0} receives the name of the table that was not found.
        /// </summary>
        public TableNotFoundException(string tableName) : base(string.Format(ErrorMessages.TableNotFoundException, tableName)) { }

        public TableNotFoundException(string tableName, System.Exception inner) : base(string.Format(ErrorMessages.TableNotFoundException, tableName), inner) { }

        protected TableNotFoundException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Table modification operation failed.
    /// </summary>
    [Serializable()]
    public class TableStructureModifyException : BaseApplicationException {
        /// <summary>
        /// tableName fills {0} of the TableStructureModifyException text.
        /// </summary>
        public TableStructureModifyException(string tableName) : base(string.Format(ErrorMessages.TableStructureModifyException, tableName)) { }

        public TableStructureModifyException(string tableName, System.Exception inner) : base(string.Format(ErrorMessages.TableStructureModifyException, tableName), inner) { }

        protected TableStructureModifyException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Transaction creation failure.
    /// </summary>
    [Serializable()]
    public class TransactBeginException : BaseApplicationException {
        /// <summary>
        /// The transaction exceptions take no arguments. Their messages are the plain resource
        /// texts, and any detail lives in the inner exception.
        /// </summary>
        public TransactBeginException() : base(ErrorMessages.TransactBeginException) { }

        public TransactBeginException(System.Exception inner) : base(ErrorMessages.TransactBeginException, inner) { }

        protected TransactBeginException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Failed to commit transaction.
    /// </summary>
    [Serializable()]
    public class TransactCommitException : BaseApplicationException {
        public TransactCommitException() : base(ErrorMessages.TransactCommitException) { }

        public TransactCommitException(System.Exception inner) : base(ErrorMessages.TransactCommitException, inner) { }

        protected TransactCommitException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Cannot rollback of the transaction.
    /// </summary>
    [Serializable()]
    public class TransactRollbackException : BaseApplicationException {
        /// <summary>
        /// Follows the same fixed-message pattern as the begin and commit exceptions.
        /// </summary>
        public TransactRollbackException() : base(ErrorMessages.TransactRollbackException) { }

        public TransactRollbackException(System.Exception inner) : base(ErrorMessages.TransactRollbackException, inner) { }

        protected TransactRollbackException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Cannot generate unique Id.
    /// </summary>
    [Serializable()]
    public class GenerateIDException : BaseApplicationException {
        /// <summary>
        /// As with the transaction types, the message is fixed, and only the inner exception
        /// explains why no ID could be produced.
        /// </summary>
        public GenerateIDException() : base(ErrorMessages.GenerateIDException) { }

        public GenerateIDException(System.Exception inner) : base(ErrorMessages.GenerateIDException, inner) { }

        protected GenerateIDException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Failed to change charset of database or table.
    /// </summary>
    [Serializable()]
    public class ErrorChangeCharsetException : DifferentPublishException
    {
        /// <summary>
        /// TableName fills {0} and FeildName fills {1}. Unlike ErrorErrorCheckingCarsetException,
        /// this type leaves the publishing variant as the DifferentPublishException base sets it.
        /// </summary>
        public ErrorChangeCharsetException(string TableName, string FeildName) : base(string.Format(ErrorMessages.ErrorChangeCharsetException, TableName, FeildName)) { }

        public ErrorChangeCharsetException(string TableName, string FeildName, System.Exception inner) : base(string.Format(ErrorMessages.ErrorChangeCharsetException, TableName, FeildName), inner) { }

        protected ErrorChangeCharsetException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// An error has occurred while trying to get the list of database tables.
    /// </summary>
    [Serializable()]
    public class ErrorGetTableListException : DifferentPublishException
    {
        /// <summary>
        /// DBName fills {0} of the ErrorGetTableListException text.
        /// </summary>
        public ErrorGetTableListException(string DBName) : base(string.Format(ErrorMessages.ErrorGetTableListException, DBName)) { }

        public ErrorGetTableListException(string DBName, System.Exception inner) : base(string.Format(ErrorMessages.ErrorGetTableListException, DBName), inner) { }

        protected ErrorGetTableListException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// The base is created, but the tables are not created.
    /// </summary>
    [Serializable()]
    public class ErrorCreateTableException : DifferentPublishException
    {
        /// <summary>
        /// Parameter order differs from format order: DBName comes first in the signature but goes
        /// to {1}, while TableName goes to {0}.
        /// </summary>
        public ErrorCreateTableException(string DBName, string TableName) : base(string.Format(ErrorMessages.ErrorCreateTableException, TableName, DBName)) { }

        public ErrorCreateTableException(string DBName, string TableName, System.Exception inner) : base(string.Format(ErrorMessages.ErrorCreateTableException, TableName, DBName), inner) { }

        protected ErrorCreateTableException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// An error occurred while checking for the encoding of the database.
    /// </summary>
    [Serializable()]
    public class ErrorErrorCheckingCarsetException : DifferentPublishException
    {
        /// <summary>
        /// After the base builds the message, the inherited publishVariant field is set to
        /// PublishVariants.Exception. The other DifferentPublishException types here leave that
        /// field unchanged.
        /// </summary>
        public ErrorErrorCheckingCarsetException(string DBName) : base(string.Format(ErrorMessages.ErrorErrorCheckingCarsetException, DBName)) { this.publishVariant = PublishVariants.Exception; }

        /// <summary>
        /// Sets the same publishVariant as the one-argument overload, so both forms publish the
        /// same way.
        /// </summary>
        public ErrorErrorCheckingCarsetException(string DBName, System.Exception inner) : base(string.Format(ErrorMessages.ErrorErrorCheckingCarsetException, DBName), inner) { this.publishVariant = PublishVariants.Exception; }

        protected ErrorErrorCheckingCarsetException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }
    #region Table Structure
    /// <summary>
    /// Check table structure error.
    /// </summary>
    [Serializable()]
    public class CheckTableStructureException : BaseApplicationException {
        /// <summary>
        /// details fills {1} beside the table name in {0}, so the caller can say which part of the
        /// structure check failed.
        /// </summary>
        public CheckTableStructureException(string tableName, string details) : base(string.Format(ErrorMessages.CheckTableStructureException, tableName, details)) { }

        public CheckTableStructureException(string tableName, string details, System.Exception inner) : base(string.Format(ErrorMessages.CheckTableStructureException, tableName, details), inner) { }

        protected CheckTableStructureException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Error checking of table indexes.
    /// </summary>
    [Serializable()]
    public class CheckTableIndexesException : BaseApplicationException {
        /// <summary>
        /// Has the same shape as CheckTableStructureException but formats the
        /// CheckTableIndexesException resource text.
        /// </summary>
        public CheckTableIndexesException(string tableName, string details) : base(string.Format(ErrorMessages.CheckTableIndexesException, tableName, details)) { }

        public CheckTableIndexesException(string tableName, string details, System.Exception inner) : base(string.Format(ErrorMessages.CheckTableIndexesException, tableName, details), inner) { }

        protected CheckTableIndexesException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// Error occurs while modify indexes of table.
    /// </summary>
    [Serializable()]
    public class TableIndexesModifyException : BaseApplicationException {
        /// <summary>
        /// tableName is the only value formatted into the message.
        /// </summary>
        public TableIndexesModifyException(string tableName) : base(string.Format(ErrorMessages.TableIndexesModifyException, tableName)) { }

        public TableIndexesModifyException(string tableName, System.Exception inner) : base(string.Format(ErrorMessages.TableIndexesModifyException, tableName), inner) { }

        protected TableIndexesModifyException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Cannot get the type of table.
    /// </summary>
    [Serializable()]
    public class GetTableEngineException : BaseApplicationException {
        /// <summary>
        /// {0} receives the table whose engine type could not be read.
        /// </summary>
        public GetTableEngineException(string tableName) : base(string.Format(ErrorMessages.GetTableEngineException, tableName)) { }

        public GetTableEngineException(string tableName, System.Exception inner) : base(string.Format(ErrorMessages.GetTableEngineException, tableName), inner) { }

        protected GetTableEngineException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Cannot get charset of table.
    /// </summary>
    [Serializable()]
    public class GetTableCharsetException : BaseApplicationException {
        /// <summary>
        /// {0} receives the table whose charset could not be read.
        /// </summary>
        public GetTableCharsetException(string tableName) : base(string.Format(ErrorMessages.GetTableCharsetException, tableName)) { }

        public GetTableCharsetException(string tableName, System.Exception inner) : base(string.Format(ErrorMessages.GetTableCharsetException, tableName), inner) { }

        protected GetTableCharsetException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }
    #endregion Table Structure  
    /// <summary>
    /// Unable to detect MySQL.
    /// </summary>
    [Serializable()]
    public class UnableToFindMySQLException : BaseApplicationException
    {
        /// <summary>
        /// The message is the fixed resource text with nothing formatted in.
        /// </summary>
        public UnableToFindMySQLException() : base(ErrorMessages.UnableToFindMySQLException) { }

        public UnableToFindMySQLException(System.Exception inner) : base(ErrorMessages.UnableToFindMySQLException, inner) { }

        protected UnableToFindMySQLException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }
}
