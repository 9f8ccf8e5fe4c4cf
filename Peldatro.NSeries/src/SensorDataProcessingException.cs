/*
 * Exception raised when sensor data from a device cannot be processed. Its message shows the
 * device's IP address and it keeps the inner exception.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.NSeries
{
    [Serializable]
    public class SensorDataProcessingException : BaseApplicationException
    {
        public SensorDataProcessingException(ConString conString, Exception inner)
            : base(string.Format(ErrorMessages.SensorDataProcessingException, conString.ip), inner)
        {
        }

        /// <summary>
        /// Needed so the serializable exception can be rebuilt when it is deserialized.
        /// </summary>
        protected SensorDataProcessingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
