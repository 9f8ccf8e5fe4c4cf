using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Net
{
    [Serializable]
    public class SendDataException : DifferentPublishException
    {
        protected SendDataException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

    }
}
