/*
 * Exception thrown when removing camera records from a database fails. Its message comes from
 * formatting the ErrorMessages.CamInfoDataBaseDeletingException resource text with the database
 * name, and an optional inner exception carries the underlying cause.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.CamManager
{
    /// <summary>
    /// The Serializable attribute, together with the protected (SerializationInfo,
    /// StreamingContext) constructor, lets the exception be serialized and rebuilt, for example
    /// across application domains.
    /// </summary>
    [Serializable()]
    public class CamInfoDataBaseDeletingException : BaseApplicationException
    {
        #region Public constructors

        public CamInfoDataBaseDeletingException(string dbName) :
            base(String.Format(ErrorMessages.CamInfoDataBaseDeletingException, dbName)) { }

        public CamInfoDataBaseDeletingException(string dbName, Exception inner) :
            base(String.Format(ErrorMessages.CamInfoDataBaseDeletingException, dbName), inner) { }

        #endregion

        #region Protected constructors

        /// <summary>
        /// Коструктор для десериализации исключения
        /// </summary>
        /// <param name="info">Информация для десериализации</param>
        /// <param name="context">Контекст сериализации</param>
        protected CamInfoDataBaseDeletingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
