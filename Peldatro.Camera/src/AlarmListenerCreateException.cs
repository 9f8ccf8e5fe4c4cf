/*
 * Builds an exception from the AlarmListenerCreateException message resource, filled with the
 * connection's ip, and sets its publish variant to Global.
 */
using VideoSource;
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
    [Serializable]
    public class AlarmListenerCreateException : DifferentPublishException
    {
        /// <summary>
        /// conString must not be null because ip is read while the message is built. inner is
        /// optional and defaults to null.
        /// </summary>
        public AlarmListenerCreateException(ConString conString, Exception inner = null)
            : base(String.Format(ErrorMessages.AlarmListenerCreateException, conString.ip), inner) { publishVariant = PublishVariants.Global; }

        protected AlarmListenerCreateException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
