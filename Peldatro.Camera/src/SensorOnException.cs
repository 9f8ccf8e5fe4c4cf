/*
 * Formats the SensorOnException resource with the connection's ip into a BaseApplicationException,
 * with or without an inner exception.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class SensorOnException : BaseApplicationException
    {
        /// <summary>
        /// There is no null guard, so connParams must be supplied or construction throws.
        /// </summary>
        public SensorOnException(ConString connParams)
            : base(String.Format(ErrorMessages.SensorOnException, connParams.ip))
        { }

        public SensorOnException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.SensorOnException, connParams.ip), inner)
        { }

        /// <summary>
        /// Restores the exception from serialized data through the base.
        /// </summary>
        protected SensorOnException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
