/*
 * Raises the fixed PTZControllerInitException resource text as a BaseApplicationException, with an
 * optional inner exception.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class PTZControllerInitException : BaseApplicationException
    {
        /// <summary>
        /// The resource string is used verbatim. No camera identifier is included, so the inner
        /// exception is the only extra detail.
        /// </summary>
        public PTZControllerInitException()
            : base(ErrorMessages.PTZControllerInitException)
        { }

        public PTZControllerInitException(Exception inner)
            : base(ErrorMessages.PTZControllerInitException, inner)
        { }

        protected PTZControllerInitException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
