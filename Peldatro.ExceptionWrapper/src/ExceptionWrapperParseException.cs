using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro
{
    /// <summary>
    /// Exception thrown when the message was unable to be parsed from an ExceptionWrapper buffer.
    /// </summary>
    [Serializable]
    public class ExceptionWrapperParseException : BaseApplicationException
    {
        public ExceptionWrapperParseException(Exception inner)
            : base(ErrorMessages.ExceptionWrapperParseException, inner)
        {
        }

        protected ExceptionWrapperParseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
