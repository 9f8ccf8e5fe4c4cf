/*
 * Wraps a failure while processing a received request and puts the connection's IP address into
 * the resource message. A null connection string yields an empty IP in that message.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;
using VideoSource;

namespace Peldatro.CameraStream
{
    [Serializable]
    public class RequestReceivedProcessingException : BaseApplicationException
    {
        public RequestReceivedProcessingException(ConString conString, Exception inner)
            : base(string.Format(ErrorMessages.RequestReceivedProcessingException, conString == null ? "" : conString.ip),
                   inner)
        {
        }

        protected RequestReceivedProcessingException(SerializationInfo info,
                                                     StreamingContext context)
            : base(info, context)
        {
        }
    }
}
