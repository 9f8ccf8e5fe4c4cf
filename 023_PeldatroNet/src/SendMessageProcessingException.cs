using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Net
{
    [Serializable]
    public class SendMessageProcessingException : DifferentPublishException
    {
        protected SendMessageProcessingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
