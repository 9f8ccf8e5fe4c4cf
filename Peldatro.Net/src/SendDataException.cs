/*
 * Exception for a failed send to a client. Its message holds the endpoint, or "---" when that is
 * null, and the socket error text.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Net;
using System.Runtime.Serialization;

namespace Peldatro.Net
{
    [Serializable]
    public class SendDataException : DifferentPublishException
    {
        public SendDataException(IPEndPoint clientEndPoint, Exception inner, string socketError)
            : base(string.Format(ErrorMessages.SendDataException, clientEndPoint != null ? clientEndPoint.ToString() : "---", socketError), inner)
        {
            // Marks this exception to be published to a file.
            publishVariant = PublishVariants.FilePublish;
        }

        protected SendDataException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

    }
}
