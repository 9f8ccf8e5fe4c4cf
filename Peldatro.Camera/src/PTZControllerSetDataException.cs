/*
 * Raises the fixed PTZControllerSetDataException resource text as a BaseApplicationException, with
 * an optional inner exception.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class PTZControllerSetDataException : BaseApplicationException
    {
        /// <summary>
        /// The message is passed unformatted, and the failing call's detail is available only
        /// through the inner overload.
        /// </summary>
        public PTZControllerSetDataException()
            : base(ErrorMessages.PTZControllerSetDataException)
        { }

        public PTZControllerSetDataException(Exception inner)
            : base(ErrorMessages.PTZControllerSetDataException, inner)
        { }

        protected PTZControllerSetDataException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
