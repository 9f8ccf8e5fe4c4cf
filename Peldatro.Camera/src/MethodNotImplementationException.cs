/*
 * Formats the MethodNotImplementationException resource with the connection's ip and a method
 * name, and raises it as a BaseApplicationException.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class MethodNotImplementationException : BaseApplicationException
    {
        /// <summary>
        /// ip fills the first placeholder and methodName the second. connParams must not be null
        /// because ip is read unguarded.
        /// </summary>
        public MethodNotImplementationException(ConString connParams, string methodName)
            : base(String.Format(ErrorMessages.MethodNotImplementationException, connParams.ip, methodName))
        { }

        /// <summary>
        /// Same message as above, with the triggering exception kept as inner.
        /// </summary>
        public MethodNotImplementationException(ConString connParams, string methodName, Exception inner)
            : base(String.Format(ErrorMessages.MethodNotImplementationException, connParams.ip, methodName), inner)
        { }

        protected MethodNotImplementationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
