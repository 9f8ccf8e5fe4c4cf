using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;


namespace Peldatro.Net
{
    [Serializable]
    public class AsyncRequestReceivedSubscriberException : DifferentPublishException
    {
        protected AsyncRequestReceivedSubscriberException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
