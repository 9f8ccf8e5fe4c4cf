/*
 * Formats the OffAlarmProcessingException resource with the connection's ip into a
 * BaseApplicationException, optionally with an inner cause.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class OffAlarmProcessingException : BaseApplicationException
    {
        /// <summary>
        /// connParams must be non-null, since its ip is dereferenced without a check.
        /// </summary>
        public OffAlarmProcessingException(ConString connParams)
            : base(String.Format(ErrorMessages.OffAlarmProcessingException, connParams.ip))
        { }

        public OffAlarmProcessingException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.OffAlarmProcessingException, connParams.ip), inner)
        { }

        /// <summary>
        /// Deserialization constructor that forwards to the base.
        /// </summary>
        protected OffAlarmProcessingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
