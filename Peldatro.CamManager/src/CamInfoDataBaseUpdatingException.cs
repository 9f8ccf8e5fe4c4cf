/*
 * Exception thrown when writing camera records to a database fails. Every constructor formats
 * ErrorMessages.CamInfoDataBaseUpdatingException with the camera IP as argument 0 and the database
 * name as argument 1, so the resource text must use both positions in that order.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.CamManager
{
    [Serializable()]
    public class CamInfoDataBaseUpdatingException : BaseApplicationException
    {
        #region Public constructors

        /// <summary>
        /// With no IP known, the empty string fills argument 0, so the same two-argument template
        /// still formats.
        /// </summary>
        public CamInfoDataBaseUpdatingException(string dbName) :
            base(String.Format(ErrorMessages.CamInfoDataBaseUpdatingException, "", dbName)) { }

        public CamInfoDataBaseUpdatingException(string dbName, string ip) :
            base(String.Format(ErrorMessages.CamInfoDataBaseUpdatingException, ip, dbName)) { }

        public CamInfoDataBaseUpdatingException(string dbName, Exception inner) :
            base(String.Format(ErrorMessages.CamInfoDataBaseUpdatingException, "", dbName), inner) { }

        /// <summary>
        /// CameraListSerialization uses this overload, passing the IP of the row being written when
        /// the failure happened.
        /// </summary>
        public CamInfoDataBaseUpdatingException(string dbName, string ip, Exception inner) :
            base(String.Format(ErrorMessages.CamInfoDataBaseUpdatingException, ip, dbName), inner) { }

        #endregion

        #region Protected constructors

        /// <summary>
        /// Коструктор для десериализации исключения
        /// </summary>
        /// <param name="info">Информация для десериализации</param>
        /// <param name="context">Контекст сериализации</param>
        protected CamInfoDataBaseUpdatingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
