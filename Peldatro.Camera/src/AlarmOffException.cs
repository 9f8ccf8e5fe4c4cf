/*
 * Formats the AlarmOffException message resource with the connection's ip and raises it as a
 * DifferentPublishException. Both public constructors set the publish variant to Global.
 */
using VideoSource;
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
    [Serializable]
    public class AlarmOffException : DifferentPublishException
    {
        /// <summary>
        /// connParams must be non-null, or reading ip throws NullReferenceException before the
        /// exception exists.
        /// </summary>
        public AlarmOffException(ConString connParams)
            : base(String.Format(ErrorMessages.AlarmOffException, connParams.ip))
        { publishVariant = PublishVariants.Global; }

        public AlarmOffException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.AlarmOffException, connParams.ip), inner)
        { publishVariant = PublishVariants.Global; }

        /// <summary>
        /// Deserialization path. It only forwards to the base and does not assign publishVariant.
        /// </summary>
        protected AlarmOffException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
