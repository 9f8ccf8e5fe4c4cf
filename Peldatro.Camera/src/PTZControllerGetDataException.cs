/*
 * Raises the fixed PTZControllerGetDataException resource text as a BaseApplicationException, with
 * an optional inner exception.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class PTZControllerGetDataException : BaseApplicationException
    {
        /// <summary>
        /// Passes the fixed PTZControllerGetDataException resource text to the base without
        /// formatting. Context, if any, comes only through the inner overload.
        /// </summary>
        public PTZControllerGetDataException()
            : base(ErrorMessages.PTZControllerGetDataException)
        { }

        public PTZControllerGetDataException(Exception inner)
            : base(ErrorMessages.PTZControllerGetDataException, inner)
        { }

        protected PTZControllerGetDataException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
