/*
 * BaseApplicationException raised when no port in the configured interval is free. It has a fixed
 * message and an optional inner cause, and no publish variant is involved.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;


namespace Peldatro.Net
{
    [Serializable]
    public class NotFreePortException : BaseApplicationException
    {
        #region Конструкторы

        public NotFreePortException()
            : base(ErrorMessages.NotFreePortException)
        {
        }


        public NotFreePortException(Exception inner)
            : base(ErrorMessages.NotFreePortException, inner)
        {

        }

        /// <summary>
        /// Serialization constructor, delegating entirely to the base.
        /// </summary>
        protected NotFreePortException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
