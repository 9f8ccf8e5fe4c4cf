/*
 * Exception for an RTSP URI whose transport could not be determined, with the URI formatted into
 * the ErrorMessages template.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.RTSP
{
    [Serializable]
    public class UnknownTransportException : DifferentPublishException
    {
        /// <summary>
        /// Уведомление при попытке публикации данных, если транспорт не удалось определить
        /// </summary>
        public UnknownTransportException(string rtspUri) : base(string.Format(ErrorMessages.UnknownTransportException, rtspUri))
        {
            // Assigned in the body, so it takes effect after the base constructor has run.
            this.publishVariant = PublishVariants.Log;
        }

        /// <summary>
        /// Deserialization constructor; all state is restored by the base class.
        /// </summary>
        protected UnknownTransportException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
