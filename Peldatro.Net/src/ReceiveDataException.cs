/*
 * Exception for a failed receive from a client. Its message holds the endpoint, or "---" when that
 * is null, and the socket error text.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Net;
using System.Runtime.Serialization;

namespace Peldatro.Net
{
    [Serializable]
    public class ReceiveDataException : DifferentPublishException
    {
        public ReceiveDataException(IPEndPoint clientEndPoint, Exception inner, string socketError)
            : base(string.Format(ErrorMessages.ReceiveDataException, clientEndPoint != null ? clientEndPoint.ToString() : "---", socketError), inner)
        {
            // Marks this exception to be published to a file.
            publishVariant = PublishVariants.FilePublish;
        }

        protected ReceiveDataException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
