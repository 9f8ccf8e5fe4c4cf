/*
 * Reports a codec that took too long to open. The codec name is inserted into the ErrorMessages
 * template, with or without an inner exception.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class OpenCodecTimeoutException : BaseApplicationException
    {
        public OpenCodecTimeoutException(string codec)
            : base(string.Format(ErrorMessages.OpenCodecTimeoutException, codec)) { }
        public OpenCodecTimeoutException(string codec, Exception inner)
            : base(string.Format(ErrorMessages.OpenCodecTimeoutException, codec), inner) { }
        /// <summary>
        /// Deserialization goes through here, which only hands state to the base class.
        /// </summary>
        protected OpenCodecTimeoutException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
