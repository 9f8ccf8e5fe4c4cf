/*
 * Exception whose message is the ErrorMessages.AudioInitException text formatted with the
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
    public class AudioInitException : BaseApplicationException
    {
        /// <summary>
        /// connParams must not be null, because its ip is read before the base constructor runs.
        /// </summary>
        public AudioInitException(ConString connParams)
            : base(String.Format(ErrorMessages.AudioInitException,
                connParams.ip))
        {
        }

        public AudioInitException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.AudioInitException,
                connParams.ip), inner)
        {
        }

        protected AudioInitException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
