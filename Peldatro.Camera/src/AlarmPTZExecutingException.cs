/*
 * Exception whose message is the ErrorMessages.AlarmPTZExecutingException text formatted with the
 * connection's ip. It derives from BaseApplicationException and sets no publish variant. The
 * protected constructor passes serialized data to the base class.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.DifferentPublishExceptions;
using VideoSource;

namespace Peldatro.Camera
{
    [Serializable]
    public class AlarmPTZExecutingException : BaseApplicationException
    {
        /// <summary>
        /// connParams must not be null, because its ip is read while the base constructor arguments
        /// are built.
        /// </summary>
        public AlarmPTZExecutingException(ConString connParams)
            : base(String.Format(ErrorMessages.AlarmPTZExecutingException, connParams.ip))
        {
        }

        public AlarmPTZExecutingException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.AlarmPTZExecutingException, connParams.ip), inner)
        {
        }

        protected AlarmPTZExecutingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
