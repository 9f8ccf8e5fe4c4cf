/*
 * Exception for an error while processing received data for a client endpoint. It chains the cause
 * and is tagged for FilePublish.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Net;
using System.Runtime.Serialization;

namespace Peldatro.Net
{
    [Serializable]
    public class ReceiveMessageProcessingException : DifferentPublishException
    {
        public ReceiveMessageProcessingException(IPEndPoint clientEndPoint, Exception inner)
            : base(string.Format(ErrorMessages.ReceiveMessageProcessingException, clientEndPoint != null ? clientEndPoint.ToString() : "---"), inner)
        {
            // The endpoint is passed to string.Format, with null replaced by "---".
            publishVariant = PublishVariants.FilePublish;
        }

        protected ReceiveMessageProcessingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
