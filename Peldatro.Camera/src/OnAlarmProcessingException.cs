/*
 * Formats the OnAlarmProcessingException resource with the connection's ip into a
 * BaseApplicationException, optionally with an inner cause.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class OnAlarmProcessingException : BaseApplicationException
    {
        /// <summary>
        /// There is no null check on connParams, so a null argument throws while the message is
        /// built.
        /// </summary>
        public OnAlarmProcessingException(ConString connParams)
            : base(String.Format(ErrorMessages.OnAlarmProcessingException, connParams.ip))
        { }

        public OnAlarmProcessingException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.OnAlarmProcessingException, connParams.ip), inner)
        { }

        /// <summary>
        /// Restores the exception from serialized data via the base.
        /// </summary>
        protected OnAlarmProcessingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
