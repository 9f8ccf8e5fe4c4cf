/*
 * Reports a failure to create a stream of a given type. The type string is inserted into the
 * ErrorMessages template, and the second constructor also keeps the underlying exception.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class StreamCreatingException : BaseApplicationException
    {
        public StreamCreatingException(string streamType)
            : base(string.Format(ErrorMessages.StreamCreatingException, streamType)) { }
        public StreamCreatingException(string streamType, Exception inner)
            : base(string.Format(ErrorMessages.StreamCreatingException, streamType), inner) { }
        /// <summary>
        /// Used by runtime deserialization; it only forwards state to BaseApplicationException.
        /// </summary>
        protected StreamCreatingException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
