/*
 * Exception for a failure while passing a RequestReceived event to a subscriber for one client
 * endpoint. It wraps the subscriber's error and is tagged for FilePublish.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Net;
using System.Runtime.Serialization;


namespace Peldatro.Net
{
    [Serializable]
    public class AsyncRequestReceivedSubscriberException : DifferentPublishException
    {
        public AsyncRequestReceivedSubscriberException(IPEndPoint clientEndPoint, Exception inner)
            : base(string.Format(ErrorMessages.AsyncRequestReceivedSubscriberException, clientEndPoint != null ? clientEndPoint.ToString() : "---"), inner)
        {
            // A null endpoint appears as "---" in the message.
            publishVariant = PublishVariants.FilePublish;
        }

        protected AsyncRequestReceivedSubscriberException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
