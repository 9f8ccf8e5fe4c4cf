/*
 * Exception whose message is the ErrorMessages.AudioStopException text formatted with the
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
    public class AudioStopException : BaseApplicationException
    {
        /// <summary>
        /// connParams must not be null, because its ip is read before the base constructor runs.
        /// </summary>
        public AudioStopException(ConString connParams)
            : base(String.Format(ErrorMessages.AudioStopException,
                connParams.ip))
        {
        }

        public AudioStopException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.AudioStopException,
                connParams.ip), inner)
        {
        }

        protected AudioStopException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
