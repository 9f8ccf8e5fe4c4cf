/*
 * Defines four serializable exception types that the logger raises when creating the database or
 * its table, connecting, running a query or copying the database file. Each one derives from
 * BaseApplicationException, takes its message text from ErrorMessages and can wrap the causing
 * exception as inner. The two types that take a database name format that name into the message.
 * The protected constructors let serialization rebuild an instance.
 */
using System;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace EventLogger
{
    /// <summary>
    /// Raised when the generator, the LOG table or its indexes cannot be created inside the
    /// creation transaction.
    /// </summary>
    [Serializable]
    public class LoggerTableCreateException
      : BaseApplicationException
    {
        public LoggerTableCreateException()
        : base(ErrorMessages.LoggerTableCreateException)
        { }

        public LoggerTableCreateException(Exception inner)
          : base(ErrorMessages.LoggerTableCreateException, inner)
        { }

        /// <summary>
        /// This constructor lets a [Serializable] exception be restored from SerializationInfo.
        /// </summary>
        protected LoggerTableCreateException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
          : base(info, context)
        { }
    }

    /// <summary>
    /// Raised when creating or first connecting to the database fails. The cause is kept as inner.
    /// </summary>
    [Serializable]
    public class LoggerDataBaseConnectionException
      : BaseApplicationException
    {
        public LoggerDataBaseConnectionException()
        : base(ErrorMessages.LoggerDataBaseConnectionException)
        { }

        public LoggerDataBaseConnectionException(Exception inner)
          : base(ErrorMessages.LoggerDataBaseConnectionException, inner)
        { }

        protected LoggerDataBaseConnectionException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
          : base(info, context)
        { }
    }

    [Serializable]
    public class LoggerDatabaseOperationException
      : BaseApplicationException
    {
        /// <summary>
        /// The format receives operation as argument 0 and dbName as argument 1, which is the
        /// reverse of the parameter order. For example, dbName "log.fdb" with operation "insert"
        /// fills slot {1} with "log.fdb" and slot {0} with "insert".
        /// </summary>
        public LoggerDatabaseOperationException(string dbName, string operation)
          : base(string.Format(ErrorMessages.LoggerDatabaseOperationException,
            operation, dbName))
        { }

        public LoggerDatabaseOperationException(string dbName, string operation, Exception inner)
          : base(string.Format(ErrorMessages.LoggerDatabaseOperationException,
            operation, dbName), inner)
        { }

        protected LoggerDatabaseOperationException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
          : base(info, context)
        { }
    }

    /// <summary>
    /// Raised when the database file cannot be copied. The message carries the source database
    /// name.
    /// </summary>
    [Serializable]
    public class LoggerCopyDatabaseException
      : BaseApplicationException
    {
        public LoggerCopyDatabaseException(string dbName)
          : base(string.Format(ErrorMessages.LoggerCopyDatabaseException, dbName))
        { }

        public LoggerCopyDatabaseException(string dbName, Exception inner)
          : base(string.Format(ErrorMessages.LoggerCopyDatabaseException, dbName), inner)
        { }

        protected LoggerCopyDatabaseException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
          : base(info, context)
        { }
    }
}
