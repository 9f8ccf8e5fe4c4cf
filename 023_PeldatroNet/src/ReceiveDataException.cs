using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Net
{
    [Serializable]
    public class ReceiveDataException : DifferentPublishException
    {
        protected ReceiveDataException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
