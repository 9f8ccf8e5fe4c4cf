/*
 * Formats the AlarmReconnectException message resource with the connection's ip into a
 * DifferentPublishException. Each public constructor sets the publish variant to Global.
 */
using VideoSource;
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
    [Serializable]
    public class AlarmReconnectException : DifferentPublishException
    {
        /// <summary>
        /// connParams must not be null, because ip is dereferenced while the base message is built.
        /// </summary>
        public AlarmReconnectException(ConString connParams)
            : base(String.Format(ErrorMessages.AlarmReconnectException, connParams.ip))
        { publishVariant = PublishVariants.Global; }

        public AlarmReconnectException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.AlarmReconnectException, connParams.ip), inner)
        { publishVariant = PublishVariants.Global; }

        /// <summary>
        /// Used when deserializing. publishVariant is not reassigned here.
        /// </summary>
        protected AlarmReconnectException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
