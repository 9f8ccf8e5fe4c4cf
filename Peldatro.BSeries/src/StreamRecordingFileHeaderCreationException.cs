/*
 * Defines a serializable exception whose message formats
 * ErrorMessages.StreamRecordingFileHeaderCreationException with the connection's ip, with or
 * without a wrapped inner exception.
 */
namespace Peldatro.BSeries {
    using System;
    using System.Runtime.Serialization;
    using VideoSource;
    using Microsoft.ApplicationBlocks.ExceptionManagement;

    [Serializable]
    public class StreamRecordingFileHeaderCreationException : BaseApplicationException 
{
        public StreamRecordingFileHeaderCreationException(ConString connectionParams) : base(String.Format(ErrorMessages.StreamRecordingFileHeaderCreationException, connectionParams.ip)) { }

        /// <summary>
        /// The inner exception keeps the original failure available to handlers, while the message
        /// still names the connection by its ip.
        /// </summary>
        public StreamRecordingFileHeaderCreationException(ConString connectionParams, Exception inner) : base(String.Format(ErrorMessages.StreamRecordingFileHeaderCreationException, connectionParams.ip), inner) { }

        protected StreamRecordingFileHeaderCreationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
