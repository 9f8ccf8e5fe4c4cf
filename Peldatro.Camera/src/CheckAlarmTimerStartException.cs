/*
 * Formats the CheckAlarmTimerStartException resource with the connection's ip into a
 * BaseApplicationException, with or without an inner exception.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class CheckAlarmTimerStartException : BaseApplicationException
    {
        /// <summary>
        /// connParams is dereferenced without a check, so callers must pass a non-null value.
        /// </summary>
        public CheckAlarmTimerStartException(ConString connParams)
            : base(String.Format(ErrorMessages.CheckAlarmTimerStartException, connParams.ip))
        { }

        public CheckAlarmTimerStartException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.CheckAlarmTimerStartException, connParams.ip), inner)
        { }

        /// <summary>
        /// Forwards serialization data to the base when the exception is deserialized.
        /// </summary>
        protected CheckAlarmTimerStartException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
