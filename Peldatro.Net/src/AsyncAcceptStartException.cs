/*
 * Exception for a failure to start the next asynchronous accept on a listening interface; it
 * carries the inner cause and is tagged for FilePublish.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Net;
using System.Runtime.Serialization;


namespace Peldatro.Net
{
    [Serializable]
    public class AsyncAcceptStartException : DifferentPublishException
    {
        #region Конструкторы

        /// <param name="netInterface">Сетевой интерфейс.</param>
        /// <param name="inner">Внутреннее исключение.</param>
        public AsyncAcceptStartException(IPEndPoint netInterface, Exception inner)
            : base(string.Format(ErrorMessages.AsyncAcceptStartException, netInterface?.Address?.ToString() ?? "???"), inner)
        {
            // A null endpoint or a null Address is written into the message as "???", so
            // formatting does not fail.
            publishVariant = PublishVariants.FilePublish;
        }

        protected AsyncAcceptStartException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
