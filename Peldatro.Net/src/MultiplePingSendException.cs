/*
 * Exception for a failure while sending a series of pings to one IP address. It chains the cause
 * and is tagged for FilePublish.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Net;
using System.Runtime.Serialization;


namespace Peldatro.Net
{
    [Serializable]
    public class MultiplePingSendException : DifferentPublishException
    {
        #region Конструкторы

        /// <param name="address">IP-адресс.</param>
        /// <param name="inner">Внутреннее исключение.</param>
        public MultiplePingSendException(IPAddress address, Exception inner)
            : base(string.Format(ErrorMessages.MultiplePingSendException, address), inner)
        {
            // A null address leaves the {0} placeholder empty rather than making the format throw.
            publishVariant = PublishVariants.FilePublish;
        }

        protected MultiplePingSendException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
