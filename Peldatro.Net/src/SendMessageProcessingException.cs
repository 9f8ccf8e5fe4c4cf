/*
 * Exception for an error while preparing a message to send to a client endpoint. It chains the
 * cause and is tagged for FilePublish.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Net;
using System.Runtime.Serialization;

namespace Peldatro.Net
{
    [Serializable]
    public class SendMessageProcessingException : DifferentPublishException
    {
        public SendMessageProcessingException(IPEndPoint clientEndPoint, Exception inner)
            : base(string.Format(ErrorMessages.SendMessageProcessingException, clientEndPoint != null ? clientEndPoint.ToString() : "---"), inner)
        {
            // The endpoint is passed to string.Format, with null replaced by "---".
            publishVariant = PublishVariants.FilePublish;
        }

        protected SendMessageProcessingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
