/*
 * Formats the PirDetectorOnException resource with the connection's ip and raises it as a
 * BaseApplicationException, optionally wrapping the cause.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class PirDetectorOnException : BaseApplicationException
    {
        /// <summary>
        /// connParams is not null-checked, so passing null throws NullReferenceException while the
        /// message is built.
        /// </summary>
        public PirDetectorOnException(ConString connParams)
            : base(String.Format(ErrorMessages.PirDetectorOnException, connParams.ip))
        { }

        public PirDetectorOnException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.PirDetectorOnException, connParams.ip), inner)
        { }

        /// <summary>
        /// Deserialization constructor that forwards to the base.
        /// </summary>
        protected PirDetectorOnException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
