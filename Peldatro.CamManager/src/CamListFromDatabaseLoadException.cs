/*
 * Exception thrown when reading the camera table from a database fails. The message formats
 * ErrorMessages.CamListFromDatabaseLoadException with the database name, and
 * CameraListSerialization.ReadCameraInfoList wraps the underlying error as the inner exception.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.CamManager
{
    [Serializable()]
    public class CamListFromDatabaseLoadException : BaseApplicationException
    {
        #region Public constructors

        public CamListFromDatabaseLoadException(string dbName) :
            base(String.Format(ErrorMessages.CamListFromDatabaseLoadException, dbName)) { }

        /// <summary>
        /// Keeping the inner exception preserves the original database error and its stack trace
        /// for logging.
        /// </summary>
        public CamListFromDatabaseLoadException(string dbName, Exception inner) :
            base(String.Format(ErrorMessages.CamListFromDatabaseLoadException, dbName), inner) { }

        #endregion

        #region Protected constructors

        /// <summary>
        /// Коструктор для десериализации исключения
        /// </summary>
        /// <param name="info">Информация для десериализации</param>
        /// <param name="context">Контекст сериализации</param>
        protected CamListFromDatabaseLoadException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
