/*
 * Builds an exception from the AlarmListenerStartException message resource, filled with the
 * connection's ip, and sets its publish variant to Global.
 */
using VideoSource;
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
    [Serializable]
    public class AlarmListenerStartException : DifferentPublishException
    {
        /// <summary>
        /// conString must be non-null because its ip is read directly. Passing no inner exception
        /// leaves InnerException null.
        /// </summary>
        public AlarmListenerStartException(ConString conString, Exception inner = null)
            : base(String.Format(ErrorMessages.AlarmListenerStartException, conString.ip), inner) { publishVariant = PublishVariants.Global; }

        protected AlarmListenerStartException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
