using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Net
{
    [Serializable]
    public class ReceiveMessageProcessingException : DifferentPublishException
    {
        protected ReceiveMessageProcessingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
