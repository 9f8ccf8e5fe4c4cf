/*
 * Defines a serializable exception whose message is the ErrorMessages.SensorFormLoadException text
 * used as is, with no formatting.
 */
namespace Peldatro.BSeries {
    using System;
    using System.Runtime.Serialization;
    using VideoSource;
    using Microsoft.ApplicationBlocks.ExceptionManagement;

    [Serializable]
    public class SensorFormLoadException : BaseApplicationException 
{
        public SensorFormLoadException() : base(ErrorMessages.SensorFormLoadException) { }
        /// <summary>
        /// Only the inner exception is passed to the base, so the connection and protocol name do
        /// not enter the message.
        /// </summary>
        public SensorFormLoadException(ConString connectionParams, string protocolName, Exception inner) : base(ErrorMessages.SensorFormLoadException, inner) { }

        protected SensorFormLoadException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
