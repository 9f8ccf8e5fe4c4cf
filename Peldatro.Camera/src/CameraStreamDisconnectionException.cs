/*
 * Formats the CameraStreamDisconnectionException resource with the connection's ip into a
 * BaseApplicationException, optionally wrapping the underlying failure.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class CameraStreamDisconnectionException : BaseApplicationException
    {
        /// <summary>
        /// There is no null guard: connParams must be non-null, or building the message throws
        /// NullReferenceException.
        /// </summary>
        public CameraStreamDisconnectionException(ConString connParams)
            : base(String.Format(ErrorMessages.CameraStreamDisconnectionException, connParams.ip))
        { }

        public CameraStreamDisconnectionException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.CameraStreamDisconnectionException, connParams.ip), inner)
        { }

        /// <summary>
        /// Rebuilds the exception during deserialization by forwarding to the base.
        /// </summary>
        protected CameraStreamDisconnectionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
