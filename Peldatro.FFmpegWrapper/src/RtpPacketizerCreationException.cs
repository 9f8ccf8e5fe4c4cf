/*
 * Reports a failure to create the RTP packetizer. It names the function that failed in the
 * ErrorMessages template and always carries an inner exception.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class RtpPacketizerCreationException : BaseApplicationException
    {
        /// <summary>
        /// No constructor without an inner exception exists.
        /// </summary>
        public RtpPacketizerCreationException(string function, Exception inner)
            : base(string.Format(ErrorMessages.RtpPacketizerCreationException, function), inner) { }
        protected RtpPacketizerCreationException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
