/*
 * Exception whose message is the ErrorMessages.AlarmProgramDelayResetException text formatted with
 * the connection's ip. It derives from BaseApplicationException and sets no publish variant. The
 * protected constructor passes serialized data straight to the base class.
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
    public class AlarmProgramDelayResetException : BaseApplicationException
    {
        /// <summary>
        /// connParams must not be null, because its ip is read while the arguments for the base
        /// call are formed.
        /// </summary>
        public AlarmProgramDelayResetException(ConString connParams)
            : base(String.Format(ErrorMessages.AlarmProgramDelayResetException,
                connParams.ip))
        {
        }

        public AlarmProgramDelayResetException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.AlarmProgramDelayResetException,
                connParams.ip), inner)
        {
        }

        protected AlarmProgramDelayResetException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
